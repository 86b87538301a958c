/*
 * Models a hotel and its optional detail record, writes and reads both as a fixed-order binary
 * stream, and builds SMS and email text for sharing. HotelItem.Serialize writes its fields and
 * then a flag saying whether a HotelDetailItem follows. Deserialize reads the same sequence and,
 * when the flag is set, hands the same reader to HotelDetailItem.Deserialize. The write and read
 * methods in each class must list fields in the same order and with the same types, since nothing
 * in the stream names a field. Read failures are caught, logged and returned as false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;

using RalleNix.Interfaces;
using RalleNix.util.logging;
using RalleNix.Miscellaneous;
using RalleNix.Data;

namespace RalleNix.Data
{
	public class HotelItem : ISerializable, ISupportShareContent
	{
		// hotel
		public string ID = string.Empty;
		public string Name = string.Empty;
		public string AirportCode = string.Empty;
		public string Address1 = string.Empty;
		public string Address2 = string.Empty;
		public string Address3 = string.Empty;
		public string City = string.Empty;
		public string State = string.Empty;
		public string CountryCode = string.Empty;
		public string PostalCode = string.Empty;
		public string PhoneNumber = string.Empty;
		public string Latitude = string.Empty;
		public string Longitude = string.Empty;
		/// <summary>
		/// Starts at 5 until set and is written and read as a 4-byte float.
		/// </summary>
		public float StarRating = 5;
		public string Rate = string.Empty;
		public bool Preferred;
		
		/// <summary>
		/// Has no value assigned here, but it is saved and restored with the other fields, so a
		/// restored item keeps the distance it had when written.
		/// </summary>
		public float Distance;
		// detail items
		public HotelDetailItem Details = null;

		/// <summary>
		/// Only the exact, case-sensitive codes "US" and "CA" allow mapping. For example, "us" or
		/// an empty code gives false.
		/// </summary>
		public bool CanMap()
		{
			if (CountryCode.Equals("US") || CountryCode.Equals("CA"))
				return true;

			return false;
		}

		/// <summary>
		/// BinaryWriter.Write(string) length-prefixes each string and throws on null, so every
		/// string field must be non-null when this runs. Preferred is written third, between Name
		/// and AirportCode, not in declaration order, and Deserialize reads it at that same
		/// position.
		/// </summary>
		public bool Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(ID);
			writer.Write(Name);
			writer.Write(Preferred);
			writer.Write(AirportCode);
			writer.Write(Address1);
			writer.Write(Address2);
			writer.Write(Address3);
			writer.Write(City);
			writer.Write(State);
			writer.Write(CountryCode);
			writer.Write(PostalCode);
			writer.Write(PhoneNumber);
			writer.Write(Latitude);
			writer.Write(Longitude);
			writer.Write(StarRating);
			writer.Write(Rate);
			writer.Write(Distance);
			// This flag is the only way Deserialize can tell whether a details block follows the
			// hotel fields.
			bool bHasDetails = Details != null;
			writer.Write(bHasDetails);
			if (bHasDetails)
			{
				Details.Serialize(writer);
			}

			return true;
		}

		/// <summary>
		/// The version argument is only passed on to HotelDetailItem.Deserialize. On a short or
		/// malformed stream the reader throws, the catch logs a warning and the method returns
		/// false, with the fields read so far already overwritten.
		/// </summary>
		public bool Deserialize(System.IO.BinaryReader reader, string version)
		{
			try
			{
				ID = reader.ReadString();
				Name = reader.ReadString();
				Preferred = reader.ReadBoolean();
				AirportCode = reader.ReadString();
				Address1 = reader.ReadString();
				Address2 = reader.ReadString();
				Address3 = reader.ReadString();
				City = reader.ReadString();
				State = reader.ReadString();
				CountryCode = reader.ReadString();
				PostalCode = reader.ReadString();
				PhoneNumber = reader.ReadString();
				Latitude = reader.ReadString();
				Longitude = reader.ReadString();
				StarRating = reader.ReadSingle();
				Rate = reader.ReadString();
				Distance = reader.ReadSingle();
				bool bHasDetails = reader.ReadBoolean();
				if (bHasDetails)
				{
					Details = new HotelDetailItem();
					// A failed detail read returns false at once and leaves Details pointing at
					// the partly filled object.
					if (!Details.Deserialize(reader, version))
						return false;
				}
				else
				{
					// Drops any details from earlier state, so the object matches what the stream
					// held.
					Details = null;
				}
			}
			catch
			{
				Logger.global.warning("HotelItem.Deserialize exception");
				return false;
			}

			return true;
		}
		#region ResourceStrings

		/// <summary>
		/// Builds a one-line message from Name and Address1, then adds each non-empty optional part
		/// with its separator. &lt;Name&gt; and &lt;Message&gt; stay in the text as literal
		/// placeholders. For example, City "Austin", State "TX" and an empty CountryCode give "...
		/// Austin, TX", with the comma before the country skipped.
		/// </summary>
		public string ProvideSmsMessage()
		{
			StringBuilder sbMessage = new StringBuilder();

			sbMessage.Append("<Name> has sent you Pocket Express Hotel Informtion: ");
			sbMessage.Append(Name);
			sbMessage.Append(" ");
			sbMessage.Append(Address1);
			if (Address2 != String.Empty)
			{
				sbMessage.Append(", ");
				sbMessage.Append(Address2);
			}
			if (Address3 != String.Empty)
			{
				sbMessage.Append(", ");
				sbMessage.Append(Address3);
			}
			if (City != String.Empty)
			{
				sbMessage.Append(" ");
				sbMessage.Append(City);
			}
            if (State != String.Empty)
            {
                sbMessage.Append(", ");
                sbMessage.Append(State);
            }
            if (CountryCode != String.Empty)
            {
                sbMessage.Append(", ");
                sbMessage.Append(CountryCode);
            }
			if (PostalCode != String.Empty)
			{
				sbMessage.Append(" ");
				sbMessage.Append(PostalCode);
			}
			if (PhoneNumber != String.Empty)
			{
				sbMessage.Append(" ");
				sbMessage.Append(PhoneNumber);
			}

			sbMessage.Append(" - <Message>");

			sbMessage.Append(SharedStrings.SMSTagLine);
			
			return sbMessage.ToString();
		}

		public string ProvideEmailSubject()
		{
			return "Pocket Express Hotel Informtion";
		}

		/// <summary>
		/// Uses the same address parts as the SMS text but splits them over lines with \n. Name and
		/// Address1 are always included, even when empty. &lt;Message&gt; is appended directly
		/// after the header with no separator. The description is added only when Details is
		/// present.
		/// </summary>
		public string ProvideEmailBody()
		{
			StringBuilder sbMessage = new StringBuilder();

			sbMessage.Append("<Name> has sent you a Pocket Express Hotel Informtion:");
			sbMessage.Append("<Message>");
			sbMessage.Append(Name);
			sbMessage.Append("\n");
			sbMessage.Append(Address1);
			if (Address2 != String.Empty)
			{
				sbMessage.Append(" ");
				sbMessage.Append(Address2);
			}
			if (Address3 != String.Empty)
			{
				sbMessage.Append(" ");
				sbMessage.Append(Address3);
			}
			sbMessage.Append("\n");
			if (City != String.Empty)
			{
				sbMessage.Append(" ");
				sbMessage.Append(City);
			}
            if (State != String.Empty)
            {
                sbMessage.Append(", ");
                sbMessage.Append(State);
            }
            if (CountryCode != String.Empty)
            {
                sbMessage.Append(", ");
                sbMessage.Append(CountryCode);
            }
			if (PostalCode != String.Empty)
			{
				sbMessage.Append(" ");
				sbMessage.Append(PostalCode);
			}
			sbMessage.Append("\n");
			if (PhoneNumber != String.Empty)
			{
				sbMessage.Append(" ");
				sbMessage.Append(PhoneNumber);
			}
			sbMessage.Append("\n");
			if (Details != null)
			{
				sbMessage.Append(Details.Description);
				sbMessage.Append("\n");
			}

			sbMessage.Append("\n\n");

			sbMessage.Append(SharedStrings.EmailTagLine);
			
			return sbMessage.ToString();
	
		}
		#endregion
	}

	/// <summary>
	/// Holds optional hotel details: text fields (room counts and times kept as strings), one flag
	/// per amenity, and a list of images. Its Serialize and Deserialize run nested inside
	/// HotelItem's, on the same writer or reader.
	/// </summary>
	public class HotelDetailItem : ISerializable
	{
		public string Description = string.Empty;
		public string NumberOfRooms = string.Empty;
		public string NumberOfSuites = string.Empty;
		public string NumberOfFloors = string.Empty;
		public string CheckInTime = string.Empty;
		public string CheckOutTime = string.Empty;
        public bool HasValetParking = false;
        public bool HasContinentalBreakfast = false;
        public bool HasInRoomMovies = false;
        public bool HasSauna = false;
        public bool HasWhirlpool = false;
        public bool HasVoiceMail = false;
        public bool Has24HourSecurity = false;
        public bool HasParkingGarage = false;
        public bool HasElectronicRoomKeys = false;
        public bool HasCoffeeTeaMaker = false;
        public bool HasSafe = false;
        public bool HasVideoCheckOut = false;
        public bool HasRestrictedAccess = false;
        public bool HasInteriorRoomEntrance = false;
        public bool HasExteriorRoomEntrance = false;
        public bool HasCombination = false;
        public bool HasFitnessFacility = false;
        public bool HasGameRoom = false;
        public bool HasTennisCourt = false;
        public bool HasGolfCourse = false;
        public bool HasInHouseDining = false;
        public bool HasInHouseBar = false;
        public bool HasHandicapAccessible = false;
        public bool HasChildrenAllowed = false;
        public bool HasPetsAllowed = false;
        public bool HasTVInRoom = false;
        public bool HasDataPorts = false;
        public bool HasMeetingRooms = false;
        public bool HasBusinessCenter = false;
        public bool HasDryCleaning = false;
        public bool HasIndoorPool = false;
        public bool HasOutdoorPool = false;
        public bool HasNonSmokingRooms = false;
        public bool HasAirportTransportation = false;
        public bool HasAirConditioning = false;
        public bool HasClothingIron = false;
        public bool HasWakeUpService = false;
        public bool HasMiniBarInRoom = false;
        public bool HasRoomService = false;
        public bool HasHairDryer = false;
        public bool HasCarRentDesk = false;
        public bool HasFamilyRooms = false;
        public bool HasKitchen = false;
        public List<Image> Images = new List<Image>(); 

		/// <summary>
		/// Writes the six strings, then each amenity flag as one byte in declaration order, then an
		/// image count followed by the image data.
		/// </summary>
		public bool Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(Description);
			writer.Write(NumberOfRooms);
			writer.Write(NumberOfSuites);
			writer.Write(NumberOfFloors);
			writer.Write(CheckInTime);
			writer.Write(CheckOutTime);
			writer.Write(HasValetParking);
			writer.Write(HasContinentalBreakfast);
			writer.Write(HasInRoomMovies);
			writer.Write(HasSauna);
			writer.Write(HasWhirlpool);
			writer.Write(HasVoiceMail);
			writer.Write(Has24HourSecurity);
			writer.Write(HasParkingGarage);
			writer.Write(HasElectronicRoomKeys);
			writer.Write(HasCoffeeTeaMaker);
			writer.Write(HasSafe);
			writer.Write(HasVideoCheckOut);
			writer.Write(HasRestrictedAccess);
			writer.Write(HasInteriorRoomEntrance);
			writer.Write(HasExteriorRoomEntrance);
			writer.Write(HasCombination);
			writer.Write(HasFitnessFacility);
			writer.Write(HasGameRoom);
			writer.Write(HasTennisCourt);
			writer.Write(HasGolfCourse);
			writer.Write(HasInHouseDining);
			writer.Write(HasInHouseBar);
			writer.Write(HasHandicapAccessible);
			writer.Write(HasChildrenAllowed);
			writer.Write(HasPetsAllowed);
			writer.Write(HasTVInRoom);
			writer.Write(HasDataPorts);
			writer.Write(HasMeetingRooms);
			writer.Write(HasBusinessCenter);
			writer.Write(HasDryCleaning);
			writer.Write(HasIndoorPool);
			writer.Write(HasOutdoorPool);
			writer.Write(HasNonSmokingRooms);
			writer.Write(HasAirportTransportation);
			writer.Write(HasAirConditioning);
			writer.Write(HasClothingIron);
			writer.Write(HasWakeUpService);
			writer.Write(HasMiniBarInRoom);
			writer.Write(HasRoomService);
			writer.Write(HasHairDryer);
			writer.Write(HasCarRentDesk);
			writer.Write(HasFamilyRooms);
			writer.Write(HasKitchen);
			
			// The count goes before the image data so that Deserialize knows how many
			// Utility.DeserializeBitmap calls to make.
			int nImageCount = Images.Count;
			writer.Write(nImageCount); // number of images
			for (int i = 0; i < nImageCount; i++)
			{
				Bitmap bitmap = Images[i] as Bitmap;
				if (bitmap != null)
				{
					Utility.SerializeBitmap(writer, bitmap);
				}
			}
			return true;
		}

		/// <summary>
		/// Reads back the exact sequence that Serialize wrote. Images are appended to the existing
		/// list rather than replacing it, so any images already on the instance stay in front of
		/// the loaded ones.
		/// </summary>
		public bool Deserialize(System.IO.BinaryReader reader, string version)
		{
			try
			{
				Description = reader.ReadString();
				NumberOfRooms = reader.ReadString();
				NumberOfSuites = reader.ReadString();
				NumberOfFloors = reader.ReadString();
				CheckInTime = reader.ReadString();
				CheckOutTime = reader.ReadString();
				HasValetParking = reader.ReadBoolean();
				HasContinentalBreakfast = reader.ReadBoolean();
				HasInRoomMovies = reader.ReadBoolean();
				HasSauna = reader.ReadBoolean();
				HasWhirlpool = reader.ReadBoolean();
				HasVoiceMail = reader.ReadBoolean();
				Has24HourSecurity = reader.ReadBoolean();
				HasParkingGarage = reader.ReadBoolean();
				HasElectronicRoomKeys = reader.ReadBoolean();
				HasCoffeeTeaMaker = reader.ReadBoolean();
				HasSafe = reader.ReadBoolean();
				HasVideoCheckOut = reader.ReadBoolean();
				HasRestrictedAccess = reader.ReadBoolean();
				HasInteriorRoomEntrance = reader.ReadBoolean();
				HasExteriorRoomEntrance = reader.ReadBoolean();
				HasCombination = reader.ReadBoolean();
				HasFitnessFacility = reader.ReadBoolean();
				HasGameRoom = reader.ReadBoolean();
				HasTennisCourt = reader.ReadBoolean();
				HasGolfCourse = reader.ReadBoolean();
				HasInHouseDining = reader.ReadBoolean();
				HasInHouseBar = reader.ReadBoolean();
				HasHandicapAccessible = reader.ReadBoolean();
				HasChildrenAllowed = reader.ReadBoolean();
				HasPetsAllowed = reader.ReadBoolean();
				HasTVInRoom = reader.ReadBoolean();
				HasDataPorts = reader.ReadBoolean();
				HasMeetingRooms = reader.ReadBoolean();
				HasBusinessCenter = reader.ReadBoolean();
				HasDryCleaning = reader.ReadBoolean();
				HasIndoorPool = reader.ReadBoolean();
				HasOutdoorPool = reader.ReadBoolean();
				HasNonSmokingRooms = reader.ReadBoolean();
				HasAirportTransportation = reader.ReadBoolean();
				HasAirConditioning = reader.ReadBoolean();
				HasClothingIron = reader.ReadBoolean();
				HasWakeUpService = reader.ReadBoolean();
				HasMiniBarInRoom = reader.ReadBoolean();
				HasRoomService = reader.ReadBoolean();
				HasHairDryer = reader.ReadBoolean();
				HasCarRentDesk = reader.ReadBoolean();
				HasFamilyRooms = reader.ReadBoolean();
				HasKitchen = reader.ReadBoolean();
				
				// A negative count skips the loop and adds no images.
				int nImageCount = reader.ReadInt32(); // number of images
				for (int i = 0; i < nImageCount; i++)
				{
					Image image = Utility.DeserializeBitmap(reader);
					Images.Add(image);
				}
			}
			catch
			{
				Logger.global.warning("HotelDataItem.Deserialize exception");
				return false;
			}

			return true;
		}
	}
}
