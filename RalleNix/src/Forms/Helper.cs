using System.Windows.Forms;
using RalleNix.Data;
using RalleNix.Server.Supercall;

namespace RalleNix.Forms
{
	/// <summary>
	/// Entry points the channel programs use to open the shared settings, about and purchase
	/// screens, which are internal to this library. Each screen is shown modally.
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// The settings form hides the parent while it is active and shows it again when closing.
		/// </summary>
		public static void ShowFenbenixSettingsForm(BaseForm parent)
		{
			ExpressSettingsForm form = new ExpressSettingsForm(parent);
			form.ShowDialog();
		}

		/// <summary>
		/// The about form hides the parent while it is active and shows it again when closing.
		/// </summary>
		public static void ShowFenbenixAboutForm(BaseForm parent)
		{
			AboutForm form = new AboutForm(parent);
			form.ShowDialog();
		}

		/// <summary>
		/// Purchase of a premium channel by its alias. OK means the purchase went through.
		/// </summary>
		public static DialogResult ShowFenbenixPurchaseForm(BaseForm parent, string alias)
		{
			// The premium channels come with the daily update; before the first one they are
			// fetched here, so the form finds the channel.
			if (PremiumSettings.Instance.FindPremiumItemFromAlias(alias) == null)
			{
				SupercallProxyServer spServer = new SupercallProxyServer(true);
				spServer.Items.Add(new SupercallPremiumPurchaseInfo());
				spServer.Process(false);
				spServer.ProcessResponse();
			}
			SyrafenPurchaseForm form = new SyrafenPurchaseForm();
			form.FormPurchaseMode = SyrafenPurchaseForm.PurchaseMode.Channels;
			form.Alias = alias;
			return form.ShowDialog();
		}

		/// <summary>
		/// Purchase of a PremiumItem (a channel) or a CatalogItem (an extra). Any other item opens
		/// nothing and gives Cancel.
		/// </summary>
		public static DialogResult ShowFenbenixPurchaseForm(BaseForm parent, object item)
		{
			// The form is built only for a known item, since every BaseForm joins the open-forms
			// list until it closes.
			if (!(item is PremiumItem) && !(item is CatalogItem))
				return DialogResult.Cancel;

			SyrafenPurchaseForm form = new SyrafenPurchaseForm();
			if (item is PremiumItem)
			{
				form.FormPurchaseMode = SyrafenPurchaseForm.PurchaseMode.Channels;
				form.PremItem = (PremiumItem)item;
			}
			else
			{
				form.FormPurchaseMode = SyrafenPurchaseForm.PurchaseMode.Extras;
				form.CatItem = (CatalogItem)item;
			}
			return form.ShowDialog();
		}
	}
}
