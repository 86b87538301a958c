using System;
using System.Drawing;
using System.Windows.Forms;

using RalleNix.Data;
using RalleNix.Handler_Support;
using RalleNix.Miscellaneous;

namespace RalleNix.Controls.DataEntry
{
	/// <summary>
	/// Push-me array field list control
	/// </summary>
	public class RenderedFieldList : RenderedField
	{
		#region Construction

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="fieldName">Internal field name.</param>
		/// <param name="strFieldValue">Field value (as string).</param>
		/// <param name="nFieldValue">Field value (as int.)</param>
		/// <param name="strFieldLabel">Human readable field label.</param>
		public RenderedFieldList( string fieldName, string strFieldValue, 
			int nFieldValue, string strFieldLabel )
		{
			// The arrow image is static, so it is loaded once by the first instance and then
			// shared by every list field.
			if( imgArrow == null )
			{
				imgArrow = RalleNix.Miscellaneous.Utility.LoadImage(
					"ExpressResources.Shared.down_arrow.png");
			}

			this.Intitialize( FieldType.typeEditList, fieldName, 
				strFieldValue, nFieldValue,	
				strFieldLabel, StringAlignment.Near );
		}
		
		/// <summary>
		/// Override constructor.
		/// </summary>
		/// <param name="fieldName">Internal field name.</param>
		/// <param name="strFieldValue">Field value (as string).</param>
		/// <param name="nFieldValue">Field value (as int.)</param>
		/// <param name="strFieldLabel">Human readable field label.</param>
		/// <param name="alignLabel">Alignment of the field label.</param>
		public RenderedFieldList( string fieldName, string strFieldValue, 
			int nFieldValue, string strFieldLabel, StringAlignment alignLabel )
		{
			if( imgArrow == null )
			{
				imgArrow = RalleNix.Miscellaneous.Utility.LoadImage(
					"ExpressResources.Shared.down_arrow.png");
			}

			this.Intitialize( FieldType.typeEditList, fieldName, 
				strFieldValue, nFieldValue,
				strFieldLabel, alignLabel );
		}

		#endregion

		#region Event dispatchers

		/// <summary>
		/// Defines the signature for catching the event when an item from the
		/// history list is selected.
		/// </summary>
		public event RalleNix.Controls.DataEntry.RenderedListItemSelected								RenderedListItemSelected;

		/// <summary>
		/// Dispatches an RLItemSelected event.
		/// </summary>
		/// <param name="e">List data.</param>
		protected virtual void OnRenderedListItemSelected( 
			RenderedListEventArgs e )
		{
			if ( RenderedListItemSelected != null )
			{
				RenderedListItemSelected( this, e );
			}
		}

		/// <summary>
		/// Defines the signature for intercepting the text of history items as
		/// they are built for display.
		/// </summary>
		public event RalleNix.Controls.DataEntry.RenderedListHistoryText				RenderedListHistoryText;

		/// <summary>
		/// Dispatches the RLHistoryText event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnRenderedListHistoryText( 
			RenderedListHistoryTextEventArgs e )
		{
			if ( RenderedListHistoryText != null )
			{
				RenderedListHistoryText( this, e );
			}
		}

		/// <summary>
		/// Defines the signature to intercept the event prior to displaying the
		/// dropdown list.
		/// </summary>
		public event RalleNix.Controls.DataEntry.RenderedListPrepareForm				RenderedListPrepareForm;

		/// <summary>
		/// Dispatches the RLPrepareForm event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnRenderedListPrepareForm( 
			RenderedListPrepareFormEventArgs e )
		{
			if ( RenderedListPrepareForm != null )
			{
				RenderedListPrepareForm( this, e );
			}
		}

		#endregion

		#region Constraints

		/// <summary>
		/// Appends the current value of this field to the existing collection of
		/// history values. Duplicate values are not rejected. Additionallly,
		/// whenever the number of history items exceeds the specified sico
		/// value, the number of history items is trimmed to the specified sico
		/// value.
		/// </summary>
		/// <param name="count">The sico value representing the number of 
		/// history items that should be remembered.</param>
		public void AppendHistory( int count )
		{
			//Only append non-empty strings
			if ( !this.StrFieldValue.Equals( String.Empty ) )
			{
				RenderedFieldCache.Instance.AppendHistory( this.Name, 
					this.StrFieldValue, count);
			}
		}	//End AppendHistory()

		/// <summary>
		/// Clears the field value history.
		/// </summary>
		public void ClearHistory()
		{
			RenderedFieldCache.Instance.ClearHistory( this.Name );
		}	//End ClearHistory()

		/// <summary>
		/// Add items that shold appear in the popup menu, but not saved in
		/// the history table.
		/// </summary>
		/// <param name="item"></param>
		public void AddMenuItem( object item )
		{
			OtherItems.Add( item );
		}	//End AddMenuItem()

		#endregion

		#region Render

		/// <summary>
		/// Handles the field's rendering.
		/// </summary>
		/// <param name="g">Graphics context onto which to render.</param>
		/// <param name="rcBounds">Bounding rect for this field.</param>
		/// <param name="selected">True if this field has the focus.</param>
		/// <param name="formHasFocus">True if this form has the focus.</param>
		public override void Draw( Graphics g, Rectangle rcBounds, 
			bool selected, bool formHasFocus )
		{
			//Calculate the bounding rect for the push-arrow control
			if( imgArrow != null )
			{
				// The arrow rectangle is refreshed on every draw. OnMouseDown tests against it, so
				// before the first draw it is empty and never matches a click.
				this.rcDropArrow = rcBounds;
				// The arrow sits against the right edge with 2 pixels of padding. For example, a
				// 100-wide field at X 0 with a 13-wide image puts the arrow at X 85.
				this.rcDropArrow.X = rcBounds.Right - imgArrow.Width - 2;
				this.rcDropArrow.Width = imgArrow.Width;
			
				//Pad the sides
				int nTop = rcBounds.Top + ( rcDropArrow.Height / 2 ) -
					( imgArrow.Height / 2 ) + Configuration.ScaleY( 4 );

				//Draw the arrow image
				g.DrawImage( imgArrow, rcDropArrow.X, nTop );
				// This narrows the bounds passed to the base draw so that the field text does not
				// run under the arrow.
				rcBounds.Width -= rcDropArrow.Width;
			
				//If the arrow is selected, then render a bounding rect around
				//it.
				if( this.ArrowSelected )
				{
					g.DrawRectangle( Constants.ShadingPen, this.rcDropArrow);

					//If the arrow is selected, then NO other elements of the 
					//list can be selected.
					selected = false;
				}
			}
		
			//This field handles its own rendering.
			base.Draw ( g, rcBounds, selected, formHasFocus );
			// The arrow rectangle is merged into the stored bounds after the base draw, so
			// hit-testing still covers the arrow even though the text area was narrowed.
			this.RCBounds = Rectangle.Union( this.RCBounds, this.rcDropArrow );
		}	//End Draw()

		#endregion

		#region Keypad/Mouse event handlers

		/// <summary>
		/// Allow this field to consume the mouse events.
		/// </summary>
		/// <param name="sender">Object that generated the event.</param>
		/// <param name="e">Mouse event data.</param>
		public override void OnMouseDown( object sender, MouseEventArgs e )
		{
			System.Drawing.Point pnt = new System.Drawing.Point(e.X, e.Y);

			//If the rect cotains the event point, then the arrow was pressed.
			if( this.rcDropArrow.Contains( pnt ) )
			{
				//Select the arrow and press it.
				this.ArrowSelected = true;
				// inMouseDown is set on the base class so that the press is treated as consumed by
				// this field.
				this.inMouseDown = true;
				this.InvalidateContainer();
			}	
			else
			{
				//Otherwise, let the base class define this.
				base.OnMouseDown( sender, e );
				this.ArrowSelected = false;
			}
		}	//End OnMouseDown()

		/// <summary>
		/// Allow this field to consume left events.
		/// </summary>
		/// <param name="bRocker">True if the event originated from the rocker
		/// key.</param>
		/// <returns></returns>
		public override bool MoveLeft( bool bRocker )
		{
			if( !this.EditMode )
			{
				//If there is an active history list, then close it
				if( this.rlHistory != null )
				{
					// Listeners receive a null item with index -1 so they can tell that the list
					// was dismissed rather than a value picked.
					this.OnRenderedListItemSelected( 
						new RenderedListEventArgs( null, -1 ) );
					this.CloseHistory();
				}	//End if HistoryOpen

				//Or if the arrow is open...
				if( this.ArrowSelected)
				{
					//Hide it.
					this.ArrowSelected = false;
					this.InvalidateContainer();
					// The left key is consumed only when it clears the arrow selection. Otherwise
					// it passes to the base class so focus can move.
					return true;
				}	//End if ArrowSelected()
			}	//End if EditMode()
				
			//Otherwise let the base class define this.
			return base.MoveLeft ( bRocker );
		}	//End MoveLeft()

		/// <summary>
		/// Allow this field to consume right events.
		/// </summary>
		/// <param name="bRocker">True if the event originated from the rocker
		/// key.</param>
		/// <returns></returns>
		public override bool MoveRight( bool bRocker )
		{
			// The arrow logic runs only outside edit mode. While editing, the keys belong to the
			// text editor in the base class.
			if( !this.EditMode )
			{
				//If there is an active history list, then close it
				if( this.rlHistory != null )
				{
					this.OnRenderedListItemSelected( 
						new RenderedListEventArgs( null, -1 ) );
					this.CloseHistory();
				}	//End if HistoryOpen()

				//Or if the arrow is open...
				if( !this.ArrowSelected)
				{
					//Show it.
					this.ArrowSelected = true;
					this.InvalidateContainer();
					return true;
				}	//End if !ArrowSelected()
				else
				{
					//Ensure that the Arrow is selected when the focus returns
					//to the form.RenderedControl.
					this.ArrowSelected = true;
					// Here the key is not consumed. The base class moves focus while the arrow
					// stays marked selected, so it shows as selected when focus returns.
					this.InvalidateContainer();
				}
			}	//End if EditMode()

			//Otherwise let the base class define what happens
			return base.MoveRight ( bRocker );
		}	//End MoveRight()
		
		/// <summary>
		/// Allow this field to consume up events.
		/// </summary>
		/// <returns>True if consumed; otherwise False</returns>
		public override bool MoveUp()
		{
			if( !this.EditMode )
			{
				//If there is an active history list, delegate this call to it.
				if( this.rlHistory != null )
				{
					// While the list is open, up and down move through its items instead of
					// through the form's fields.
					return this.rlHistory.MoveUp();
				}

				//If the arrow is open, close it because going up moves the
				//focus of the form to the previous field.
				if( this.ArrowSelected )
				{
					this.ArrowSelected = false;
					this.InvalidateContainer();
					return true;
				}
			}	//End if EditMode()

			//Otherwise, let the base class define what happens
			return base.MoveUp ();
		}

		/// <summary>
		/// Allow this field to handle down events
		/// </summary>
		/// <returns>True if consumed; otherwise False.</returns>
		public override bool MoveDown()
		{
			if( !this.EditMode )
			{
				//If there is an active history list, deletegate the call to 
				//it.
				if( this.rlHistory != null )
				{
					// While the list is open, the down key is forwarded to it and its result is
					// returned unchanged.
					return this.rlHistory.MoveDown();
				}

				//If the Arrow is not pressed, then cause it to render pressing
				//as an action indication that the user is ready to use the 
				//history list.
				if( !this.ArrowSelected)
				{
					this.ArrowSelected = true;
					this.InvalidateContainer();
					return true;
				}
				else
				{
					//Going "down" has caused the FORM to move the focus forward
					//so ensure that the record re-appears depressed.
					this.ArrowSelected = false;
					// The second down press clears the arrow and falls through to the base class,
					// which moves focus to the next field.
					this.InvalidateContainer();
				}	//End if !ArrowPressed
			}	//End if EditMode()
			
			//Otherwise let the base class define what happens
			return base.MoveDown ();
		}	//End MoveDown()

		/// <summary>
		/// Allow this field to handle the loss of focus event. 
		/// </summary>
		/// <returns>True if consumed; otherwise False.</returns>
		public override bool LoseFocus()
		{
			//If the history is active, then close it.
			if( this.rlHistory != null )
			{
				// Focus loss must remove the popup. Otherwise it stays as an orphaned child of the
				// container.
				this.CloseHistory();
			}
			
			//Reset the push-arrow state.
			if( this.ArrowSelected )
			{
				this.ArrowSelected = false;
			}
			
			//Then let the base class define what happens.
			base.LoseFocus ();

			// This always returns false, whatever the base class returned, so focus loss is never
			// reported as consumed.
			return false;
		}	//End LoseFocus

		/// <summary>
		/// Allow this field to consume action events.
		/// </summary>
		/// <returns>True if consumed; otherwise False</returns>
		public override bool Action()
		{
			//If the history is active, pass this call to it.
			if( this.rlHistory != null && this.rlHistory.Visible )
			{
				// Action is forwarded only when the list is visible. A list that exists but is
				// hidden falls through to the arrow check.
				return this.rlHistory.Action ();
			}	
			else
			{
				//Otherwise, if the button is depressed, act as if it had been 
				//clicked.
				if( this.ArrowSelected )
				{
					this.ShowHistory ();
					return true;
				}
			}	//End if rlHistory.Visible

			//Otherwise, let the base class define what acion means.
			return base.Action ();
		}	//End Action()

		/// <summary>
		/// Display the history list of items
		/// </summary>
		private void ShowHistory()
		{
			//this should not happen, because the editable list is only meant
			//to be shown as a part of a rendered control, but...
			RenderedControl rcContainer = this.Container as RenderedControl;
			// Without a RenderedControl container nothing is shown, and rlHistory stays null.
			if ( rcContainer != null )
			{
				//Load the history items
				RenderedFieldCache.Instance.LoadHistory( this.Name, 
					ref this.HistoricalItems );

				//Create the new rendered list and the handler.
				this.rlHistory = new RenderedListControl();
				PopupMenuHandler handler = new PopupMenuHandler();

				//Configure the look of the history menu
				bool bShowScrollBar = false;
				// The width starts at 0 and grows to the widest measured item plus a 10-pixel
				// border. For example, a widest item of 84 gives a width of 94.
				int nWidth = 0;
				
				// A temporary control supplies a Graphics object for measuring text before the
				// popup itself exists.
				using( Control control = new Control() )
				{
					//Build the list.
					Graphics graphics = control.CreateGraphics();
					int i = 0;
					foreach ( string value in this.HistoricalItems )
					{
						RenderedListHistoryTextEventArgs e 
							= new RenderedListHistoryTextEventArgs( value, 
								i++ );
						// Handlers may rewrite the display text. Only the rewritten text is
						// measured and shown, while selection still maps back to HistoricalItems
						// by index.
						this.OnRenderedListHistoryText( e );
						String szText = e.HistoryItem;
						
						//Determine the width
						SizeF size = graphics.MeasureString( szText, 
							Constants.FontNormal );
						nWidth = Math.Max( (int) size.Width, nWidth );
						
						//Add the item.
						handler.AddItem( szText );
					}	//End foreach item
					if (OtherItems.Count > 0)
					{
						// The separator is added only when history items come before the extra
						// items.
						if (handler.GetNumItems() > 0)
							handler.AddItem( PopupMenuHandler.Separator );
						// The extra items are cast to string here, so AddMenuItem callers must
						// pass strings even though the parameter is object.
						foreach( string s in OtherItems )
						{
							SizeF size = graphics.MeasureString( s, Constants.FontNormal );
							nWidth = Math.Max( (int) size.Width, nWidth );
							handler.AddItem(s);
						}
					}

					//Add some border width
					nWidth += 10;

					graphics.Dispose();
				}	//End using control

				int nTop = this.rcDropArrow.Y;
				// This is the total item height plus 2 pixels for the single-pixel border.
				int nHeight = handler.GetTotalHeight() + 2;
				// If the list would run past the bottom of the container, it is moved up to fit,
				// and then clamped so it never starts above 0.
				if ( ( this.rcDropArrow.Y + nHeight ) 
					> rcContainer.ClientRectangle.Bottom )
				{
					nTop = rcContainer.ClientRectangle.Bottom - nHeight - 2; 
				}
				if ( nTop < 0 )
				{
					nTop = 0;
				}
				// The popup opens to the left of the arrow and is clamped to the container's left
				// edge.
				int nLeft = this.rcDropArrow.X - nWidth;
				if ( nLeft < rcContainer.ClientRectangle.X )
				{
					nLeft = rcContainer.ClientRectangle.X;
				}

				this.rlHistory.Location = new Point( nLeft, nTop );
				this.rlHistory.Size = new Size( nWidth, nHeight );
				this.rlHistory.SupportScrolling = bShowScrollBar;
				this.rlHistory.AutoScroll = bShowScrollBar;
				this.rlHistory.SupportRenderedListHandler = handler;
				this.rlHistory.MenuControl = true;
				this.rlHistory.BorderStyle = BorderStyle.FixedSingle;
				// A fresh control and handler are built on every open, so this handler
				// subscription is dropped when CloseHistory disposes the list.
				this.rlHistory.ListItemSelected 
					+= new RalleNix.Controls.ListItemSelected(
					this.rlHistory_ListItemSelected );

				// This is set before the prepare event so that subscribers can still override it.
				handler.DrawItemSeparators = false;

				//Dispatch the event so that others can modify the history list.
				this.OnRenderedListPrepareForm( 
					new RenderedListPrepareFormEventArgs( this.rlHistory, 
					handler ) );

				//Add it as a child of the rendered control in which this list
				//resides.
				rcContainer.Controls.Add( this.rlHistory );

				//Set the focus to the list.
				this.rlHistory.SetFocus();
				// The list is added to the container before it takes focus and is shown, because
				// focus cannot be set on a control that has no parent.
				this.rlHistory.Show();
			}	//End if RenderedControl
		}	//End ShowHistory()
		
		/// <summary>
		/// Close the history list.
		/// </summary>
		private void CloseHistory()
		{
			//If there is no history, just move on.
			if ( this.rlHistory == null )
			{
				return;
			}

			//This should not happen, because an editable list should really
			//only be used within a RenderedControl.
			RenderedControl rcContainer = this.Container as RenderedControl;
			if ( rcContainer != null )
			{
				//Remove it from the rendered control in which this list
				//resides.
				this.rlHistory.SupportRenderedListHandler = null;
				// Removal happens only when the container is a RenderedControl. Otherwise
				// rlHistory stays non-null.
				rcContainer.Controls.Remove( this.rlHistory );
				this.rlHistory.Dispose();
				this.rlHistory = null;
			}	//End if RenderedControl
		}	//End CloseHistory()

		/// <summary>
		/// Catch the click to close the history list and update the selection.
		/// </summary>
		/// <param name="sender">List that generated the event.</param>
		/// <param name="e">Item that was selected.</param>
		private void rlHistory_ListItemSelected( object sender, 
			RenderedListEventArgs e)
		{
			//Close the history list.
			this.CloseHistory();

			//Set the new value.
			if ( e.Item != null 
				&& e.SelectedIndex >= 0 
				&& e.SelectedIndex < this.HistoricalItems.Count )
			{
				//Update the value but only if it is NOT the indicator for
				//empty history.
				string szValue = this.HistoricalItems[e.SelectedIndex];
				// An index at or beyond HistoricalItems.Count is one of the extra menu items.
				// Those never change the value and are only reported through the event.
				if ( !szValue.Equals( SharedStrings.NoHistory ) )
				{
					// Choosing the empty-history placeholder leaves the field value unchanged.
					this.StrFieldValue = szValue;
					this.ArrowSelected = false;
					this.InvalidateContainer();
				}
			}	//End if item selected

			//Let the caller know the item was selected as well.
			this.OnRenderedListItemSelected( e );
		}	//End rlHistory_ListItemSelected()

		#endregion

		#region Attributes

		/// <summary>
		/// This is shared across all instances and stays null if the resource fails to load, in
		/// which case no arrow is drawn.
		/// </summary>
		private static System.Drawing.Image imgArrow;
		private System.Drawing.Rectangle rcDropArrow 
			= System.Drawing.Rectangle.Empty;
		private bool ArrowSelected;
		private System.Collections.Generic.List<string> HistoricalItems 
			= new System.Collections.Generic.List<string>();
		private System.Collections.Generic.List<object> OtherItems
			= new System.Collections.Generic.List<object>();
		private RalleNix.Controls.RenderedListControl rlHistory;

		#endregion
	}	//End RenderedFieldList class

}	//End RalleNix.Controls.DataEntry namespace
