// Stand-in for Microsoft.WindowsMobile.Telephony (Phone.Talk): instead of dialling, the number is
// appended to calls.txt in the device folder (see DeviceFolder.cs) where a run can read it.
namespace Microsoft.WindowsMobile.Telephony
{
    public class Phone
    {
        private const string Header = "# Numbers dialled by Phone.Talk, one per line: time<TAB>number\n";

        public void Talk(string phoneNumber)
        {
            DeviceFolder.Append("calls.txt", Header, phoneNumber);
        }
    }
}
