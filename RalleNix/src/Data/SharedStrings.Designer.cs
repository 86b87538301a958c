using System;

namespace RalleNix.Data {
    public class SharedStrings : BaseStrings {
        
        private static SharedStrings _Instance;
        
        private static SharedStrings Instance {
            get {
                if ((_Instance == null)) {
                    _Instance = new SharedStrings();
                }
                return _Instance;
            }
        }

        private SharedStrings() {
            resourceProject = "Shared";
            LoadResources(RalleNix.Data.ExpressSettings.Language);
        }
        
        public static string AppName {
            get {
                return Instance.GetString("S2");
            }
        }
        
        public static string AppNameShort {
            get {
                return Instance.GetString("S3");
            }
        }
        
        public static string Back {
            get {
                return Instance.GetString("S4");
            }
        }
        
        public static string Cancel {
            get {
                return Instance.GetString("S5");
            }
        }
        
        public static string Done {
            get {
                return Instance.GetString("S6");
            }
        }
        
        public static string Feet {
            get {
                return Instance.GetString("S7");
            }
        }
        
        public static string Meters {
            get {
                return Instance.GetString("S8");
            }
        }
        
        public static string OK {
            get {
                return Instance.GetString("S9");
            }
        }
        
        public static string DraroDor {
            get {
                return Instance.GetString("S10");
            }
        }
        
        public static string Search {
            get {
                return Instance.GetString("S11");
            }
        }
        
        public static string Settings {
            get {
                return Instance.GetString("S12");
            }
        }
        
        public static string Update {
            get {
                return Instance.GetString("S13");
            }
        }
        
        public static string Menu {
            get {
                return Instance.GetString("S14");
            }
        }
        
        public static string New {
            get {
                return Instance.GetString("S15");
            }
        }
        
        public static string ExpressSettings {
            get {
                return Instance.GetString("S17");
            }
        }
        
        public static string Help {
            get {
                return Instance.GetString("S18");
            }
        }
        
        public static string Delete {
            get {
                return Instance.GetString("S20");
            }
        }
        
        public static string AboutExpress {
            get {
                return Instance.GetString("S21");
            }
        }
        
        public static string Dial {
            get {
                return Instance.GetString("S22");
            }
        }
        
        public static string URL {
            get {
                return Instance.GetString("S23");
            }
        }
        
        public static string Call {
            get {
                return Instance.GetString("S24");
            }
        }
        
        public static string MoreInfo {
            get {
                return Instance.GetString("S25");
            }
        }
        
        public static string Assist {
            get {
                return Instance.GetString("S26");
            }
        }
        
        public static string GAMES {
            get {
                return Instance.GetString("S54");
            }
        }
        
        public static string GET_GAMES {
            get {
                return Instance.GetString("S55");
            }
        }
        
        public static string FOR_THIS_DEVICE {
            get {
                return Instance.GetString("S56");
            }
        }
        
        public static string RINGTONES {
            get {
                return Instance.GetString("S57");
            }
        }
        
        public static string GET_RINGTONES {
            get {
                return Instance.GetString("S58");
            }
        }
        
        public static string MORE {
            get {
                return Instance.GetString("S59");
            }
        }
        
        public static string GET_MORE {
            get {
                return Instance.GetString("S60");
            }
        }
        
        public static string Province {
            get {
                return Instance.GetString("S68");
            }
        }
        
        public static string State {
            get {
                return Instance.GetString("S69");
            }
        }
        
        public static string From {
            get {
                return Instance.GetString("S70");
            }
        }
        
        public static string To {
            get {
                return Instance.GetString("S71");
            }
        }
        
        public static string NoActiveEmailAcctsMsg {
            get {
                return Instance.GetString("S72");
            }
        }
        
        public static string NoStoryImageMsg {
            get {
                return Instance.GetString("S73");
            }
        }
        
        public static string Full {
            get {
                return Instance.GetString("S74");
            }
        }
        
        public static string Mail {
            get {
                return Instance.GetString("S75");
            }
        }
        
        public static string Image {
            get {
                return Instance.GetString("S76");
            }
        }
        
        public static string All {
            get {
                return Instance.GetString("S77");
            }
        }
        
        public static string AddedToContactsFormat {
            get {
                return Instance.GetString("S78");
            }
        }
        
        public static string Location {
            get {
                return Instance.GetString("S79");
            }
        }
        
        public static string Map {
            get {
                return Instance.GetString("S80");
            }
        }
        
        public static string Recent {
            get {
                return Instance.GetString("S81");
            }
        }
        
        public static string Next {
            get {
                return Instance.GetString("S82");
            }
        }
        
        public static string Near {
            get {
                return Instance.GetString("S83");
            }
        }
        
        public static string Country {
            get {
                return Instance.GetString("S84");
            }
        }
        
        public static string ZIP {
            get {
                return Instance.GetString("S85");
            }
        }
        
        public static string PostalCode {
            get {
                return Instance.GetString("S86");
            }
        }
        
        public static string City {
            get {
                return Instance.GetString("S87");
            }
        }
        
        public static string LastEntries {
            get {
                return Instance.GetString("S88");
            }
        }
        
        public static string ClearEntries {
            get {
                return Instance.GetString("S89");
            }
        }
        
        public static string ClearHistory {
            get {
                return Instance.GetString("S90");
            }
        }
        
        public static string MarkAllRead {
            get {
                return Instance.GetString("S91");
            }
        }
        
        public static string FullStory {
            get {
                return Instance.GetString("S92");
            }
        }
        
        public static string NewsImage {
            get {
                return Instance.GetString("S93");
            }
        }
        
        public static string EMailStory {
            get {
                return Instance.GetString("S94");
            }
        }
        
        public static string Legal {
            get {
                return Instance.GetString("S95");
            }
        }
        
        public static string License {
            get {
                return Instance.GetString("S96");
            }
        }
        
        public static string Buy {
            get {
                return Instance.GetString("S97");
            }
        }
        
        public static string Download {
            get {
                return Instance.GetString("S98");
            }
        }
        
        public static string Extras {
            get {
                return Instance.GetString("S99");
            }
        }
        
        public static string GamesFormat {
            get {
                return Instance.GetString("S100");
            }
        }
        
        public static string RingtonesFormat {
            get {
                return Instance.GetString("S101");
            }
        }
        
        public static string MoreItemsFormat {
            get {
                return Instance.GetString("S102");
            }
        }
        
        public static string PhoneNumber {
            get {
                return Instance.GetString("S103");
            }
        }
        
        public static string DefaultUnits {
            get {
                return Instance.GetString("S104");
            }
        }
        
        public static string AlphaNumericPostalCodes {
            get {
                return Instance.GetString("S105");
            }
        }
        
        public static string DefaultEMail {
            get {
                return Instance.GetString("S106");
            }
        }
        
        public static string DaysOfWeek {
            get {
                return Instance.GetString("S107");
            }
        }
        
        public static string Number {
            get {
                return Instance.GetString("S108");
            }
        }
        
        public static string Frequency {
            get {
                return Instance.GetString("S109");
            }
        }
        
        public static string AutoUpdate1 {
            get {
                return Instance.GetString("S110");
            }
        }
        
        public static string AutoUpdate2 {
            get {
                return Instance.GetString("S111");
            }
        }
        
        public static string AutoUpdate3 {
            get {
                return Instance.GetString("S112");
            }
        }
        
        public static string AutoUpdate4 {
            get {
                return Instance.GetString("S113");
            }
        }
        
        public static string AutoUpdate5 {
            get {
                return Instance.GetString("S114");
            }
        }
        
        public static string AutoUpdate6 {
            get {
                return Instance.GetString("S115");
            }
        }
        
        public static string AutoUpdate7 {
            get {
                return Instance.GetString("S116");
            }
        }
        
        public static string BeginTime {
            get {
                return Instance.GetString("S117");
            }
        }
        
        public static string AtThisTime {
            get {
                return Instance.GetString("S118");
            }
        }
        
        public static string Yes {
            get {
                return Instance.GetString("S119");
            }
        }
        
        public static string No {
            get {
                return Instance.GetString("S120");
            }
        }
        
        public static string DisplayToolbar {
            get {
                return Instance.GetString("S122");
            }
        }
        
        public static string Priority {
            get {
                return Instance.GetString("S123");
            }
        }
        
        public static string WeatherLocation {
            get {
                return Instance.GetString("S124");
            }
        }
        
        public static string News {
            get {
                return Instance.GetString("S125");
            }
        }
        
        public static string Stocks {
            get {
                return Instance.GetString("S126");
            }
        }
        
        public static string Weather {
            get {
                return Instance.GetString("S127");
            }
        }
        
        public static string Account {
            get {
                return Instance.GetString("S128");
            }
        }
        
        public static string Channels {
            get {
                return Instance.GetString("S129");
            }
        }
        
        public static string EMail {
            get {
                return Instance.GetString("S130");
            }
        }
        
        public static string AutoUpdates {
            get {
                return Instance.GetString("S131");
            }
        }
        
        public static string Toolbar {
            get {
                return Instance.GetString("S132");
            }
        }
        
        public static string Purchases {
            get {
                return Instance.GetString("S133");
            }
        }
        
        public static string HomeScreen {
            get {
                return Instance.GetString("S134");
            }
        }
        
        public static string TodayScreen {
            get {
                return Instance.GetString("S135");
            }
        }
        
        public static string EMailStatic {
            get {
                return Instance.GetString("S136");
            }
        }
        
        public static string AutoUpdateStatic1 {
            get {
                return Instance.GetString("S141");
            }
        }
        
        public static string AutoUpdateStatic2 {
            get {
                return Instance.GetString("S143");
            }
        }
        
        public static string UpdateDaysLabel {
            get {
                return Instance.GetString("S145");
            }
        }
        
        public static string ToolbarStatic {
            get {
                return Instance.GetString("S147");
            }
        }
        
        public static string HomeScreenStatic1 {
            get {
                return Instance.GetString("S152");
            }
        }
        
        public static string HomeScreenStatic2 {
            get {
                return Instance.GetString("S154");
            }
        }
        
        public static string NoCustomAutoUpdatesMsg {
            get {
                return Instance.GetString("S155");
            }
        }
        
        public static string DataPlanMsg {
            get {
                return Instance.GetString("S156");
            }
        }
        
        public static string English {
            get {
                return Instance.GetString("S157");
            }
        }
        
        public static string Metric {
            get {
                return Instance.GetString("S158");
            }
        }
        
        public static string NoPurchaseMsg {
            get {
                return Instance.GetString("S159");
            }
        }
        
        public static string Custom {
            get {
                return Instance.GetString("S160");
            }
        }
        
        public static string Every24Hours {
            get {
                return Instance.GetString("S161");
            }
        }
        
        public static string Every12Hours {
            get {
                return Instance.GetString("S162");
            }
        }
        
        public static string Every4Hours {
            get {
                return Instance.GetString("S163");
            }
        }
        
        public static string Every6Hours {
            get {
                return Instance.GetString("S164");
            }
        }
        
        public static string NoAutoUpdates {
            get {
                return Instance.GetString("S165");
            }
        }
        
        public static string Save {
            get {
                return Instance.GetString("S166");
            }
        }
        
        public static string CancelSubscription {
            get {
                return Instance.GetString("S167");
            }
        }
        
        public static string DirectionsTo {
            get {
                return Instance.GetString("S168");
            }
        }
        
        public static string DirectionsFrom {
            get {
                return Instance.GetString("S169");
            }
        }
        
        public static string LastResults {
            get {
                return Instance.GetString("S170");
            }
        }
        
        public static string ZIPPostalCode {
            get {
                return Instance.GetString("S171");
            }
        }
        
        public static string SelectCarrier {
            get {
                return Instance.GetString("S173");
            }
        }
        
        public static string AutoUpdatesMsg {
            get {
                return Instance.GetString("S174");
            }
        }
        
        public static string WelcomeToExpress {
            get {
                return Instance.GetString("S176");
            }
        }
        
        public static string SprintPhoneNumber {
            get {
                return Instance.GetString("S177");
            }
        }
        
        public static string Sprint {
            get {
                return Instance.GetString("S178");
            }
        }
        
        public static string Syrafen {
            get {
                return Instance.GetString("S179");
            }
        }
        
        public static string TermsAndConditions {
            get {
                return Instance.GetString("S180");
            }
        }
        
        public static string Alltel {
            get {
                return Instance.GetString("S181");
            }
        }
        
        public static string ATTWireless {
            get {
                return Instance.GetString("S182");
            }
        }
        
        public static string ATTCingular {
            get {
                return Instance.GetString("S183");
            }
        }
        
        public static string Earthlink {
            get {
                return Instance.GetString("S184");
            }
        }
        
        public static string Nextel {
            get {
                return Instance.GetString("S185");
            }
        }
        
        public static string RogersWireless {
            get {
                return Instance.GetString("S186");
            }
        }
        
        public static string TMobile {
            get {
                return Instance.GetString("S187");
            }
        }
        
        public static string Verizon {
            get {
                return Instance.GetString("S188");
            }
        }
        
        public static string EMailRequiredMsg {
            get {
                return Instance.GetString("S189");
            }
        }
        
        public static string PostalCodeRequredMsg {
            get {
                return Instance.GetString("S190");
            }
        }
        
        public static string CarrierRequiredMsg {
            get {
                return Instance.GetString("S191");
            }
        }
        
        public static string PhoneNumberMsg {
            get {
                return Instance.GetString("S193");
            }
        }
        
        public static string VirginMobile {
            get {
                return Instance.GetString("S194");
            }
        }
        
        public static string Other {
            get {
                return Instance.GetString("S195");
            }
        }
        
        public static string IAgree {
            get {
                return Instance.GetString("S196");
            }
        }
        
        public static string Exit {
            get {
                return Instance.GetString("S197");
            }
        }
        
        public static string EMailAccounts {
            get {
                return Instance.GetString("S198");
            }
        }
        
        public static string NoEMailMsg {
            get {
                return Instance.GetString("S199");
            }
        }
        
        public static string NoContactsMsg {
            get {
                return Instance.GetString("S200");
            }
        }
        
        public static string Contacts {
            get {
                return Instance.GetString("S201");
            }
        }
        
        public static string RefreshContacts {
            get {
                return Instance.GetString("S202");
            }
        }
        
        public static string EMailContacts {
            get {
                return Instance.GetString("S203");
            }
        }
        
        public static string RecipientMsg {
            get {
                return Instance.GetString("S204");
            }
        }
        
        public static string SelectRecipient {
            get {
                return Instance.GetString("S205");
            }
        }
        
        public static string FromContacts {
            get {
                return Instance.GetString("S206");
            }
        }
        
        public static string FirstName {
            get {
                return Instance.GetString("S207");
            }
        }
        
        public static string LastName {
            get {
                return Instance.GetString("S208");
            }
        }
        
        public static string Password {
            get {
                return Instance.GetString("S209");
            }
        }
        
        public static string CreditCard {
            get {
                return Instance.GetString("S210");
            }
        }
        
        public static string CreditCardNumber {
            get {
                return Instance.GetString("S211");
            }
        }
        
        public static string SecurityCode {
            get {
                return Instance.GetString("S212");
            }
        }
        
        public static string ExpirationMonth {
            get {
                return Instance.GetString("S213");
            }
        }
        
        public static string ExpirationYear {
            get {
                return Instance.GetString("S214");
            }
        }
        
        public static string Address {
            get {
                return Instance.GetString("S215");
            }
        }
        
        public static string Month {
            get {
                return Instance.GetString("S217");
            }
        }
        
        public static string Year {
            get {
                return Instance.GetString("S218");
            }
        }
        
        public static string SelectCardType {
            get {
                return Instance.GetString("S219");
            }
        }
        
        public static string WhatsThis {
            get {
                return Instance.GetString("S220");
            }
        }
        
        public static string PurchaseStatic1 {
            get {
                return Instance.GetString("S221");
            }
        }
        
        public static string PurchaseStatic2 {
            get {
                return Instance.GetString("S222");
            }
        }
        
        public static string PurchaseStatic3 {
            get {
                return Instance.GetString("S224");
            }
        }
        
        public static string VerifyStatic1 {
            get {
                return Instance.GetString("S228");
            }
        }
        
        public static string VerifyStatic2 {
            get {
                return Instance.GetString("S229");
            }
        }
        
        public static string CCEntryStatic1 {
            get {
                return Instance.GetString("S230");
            }
        }
        
        public static string CCEntryStatic2 {
            get {
                return Instance.GetString("S231");
            }
        }
        
        public static string CCEntryStatic3 {
            get {
                return Instance.GetString("S234");
            }
        }
        
        public static string ShippingStatic1 {
            get {
                return Instance.GetString("S236");
            }
        }
        
        public static string ShippingStatic2 {
            get {
                return Instance.GetString("S237");
            }
        }
        
        public static string ShippingStatic3 {
            get {
                return Instance.GetString("S238");
            }
        }
        
        public static string ChangeCreditCard {
            get {
                return Instance.GetString("S239");
            }
        }
        
        public static string ChangeBilling {
            get {
                return Instance.GetString("S240");
            }
        }
        
        public static string ChangeShipping {
            get {
                return Instance.GetString("S241");
            }
        }
        
        public static string ChangePromotion {
            get {
                return Instance.GetString("S242");
            }
        }
        
        public static string PayByStatic {
            get {
                return Instance.GetString("S243");
            }
        }
        
        public static string PromoCodeStatic {
            get {
                return Instance.GetString("S246");
            }
        }
        
        public static string MasterCard {
            get {
                return Instance.GetString("S247");
            }
        }
        
        public static string Visa {
            get {
                return Instance.GetString("S248");
            }
        }
        
        public static string AmericanExpress {
            get {
                return Instance.GetString("S249");
            }
        }
        
        public static string DinersClub {
            get {
                return Instance.GetString("S250");
            }
        }
        
        public static string January {
            get {
                return Instance.GetString("S251");
            }
        }
        
        public static string February {
            get {
                return Instance.GetString("S252");
            }
        }
        
        public static string March {
            get {
                return Instance.GetString("S253");
            }
        }
        
        public static string April {
            get {
                return Instance.GetString("S254");
            }
        }
        
        public static string May {
            get {
                return Instance.GetString("S255");
            }
        }
        
        public static string June {
            get {
                return Instance.GetString("S256");
            }
        }
        
        public static string July {
            get {
                return Instance.GetString("S257");
            }
        }
        
        public static string August {
            get {
                return Instance.GetString("S258");
            }
        }
        
        public static string September {
            get {
                return Instance.GetString("S259");
            }
        }
        
        public static string October {
            get {
                return Instance.GetString("S260");
            }
        }
        
        public static string November {
            get {
                return Instance.GetString("S261");
            }
        }
        
        public static string December {
            get {
                return Instance.GetString("S262");
            }
        }
        
        public static string PhoneBill {
            get {
                return Instance.GetString("S263");
            }
        }
        
        public static string Continue {
            get {
                return Instance.GetString("S264");
            }
        }
        
        public static string ChangeInfo {
            get {
                return Instance.GetString("S265");
            }
        }
        
        public static string Purchase {
            get {
                return Instance.GetString("S266");
            }
        }
        
        public static string TryAgain {
            get {
                return Instance.GetString("S267");
            }
        }
        
        public static string CreditCardBill {
            get {
                return Instance.GetString("S268");
            }
        }
        
        public static string CancelThisOrder {
            get {
                return Instance.GetString("S269");
            }
        }
        
        public static string ConfirmCancel {
            get {
                return Instance.GetString("S270");
            }
        }
        
        public static string ShellScreenStatic1 {
            get {
                return Instance.GetString("S272");
            }
        }
        
        public static string ShellScreenStatic2 {
            get {
                return Instance.GetString("S273");
            }
        }
        
        public static string ShellScreenStatic3 {
            get {
                return Instance.GetString("S276");
            }
        }
        
        public static string ShellScreenStatic4 {
            get {
                return Instance.GetString("S277");
            }
        }
        
        public static string ShellAUStatic1 {
            get {
                return Instance.GetString("S284");
            }
        }
        
        public static string ShellAUStatic2 {
            get {
                return Instance.GetString("S286");
            }
        }
        
        public static string ShellAUStatic3 {
            get {
                return Instance.GetString("S290");
            }
        }
        
        public static string Options {
            get {
                return Instance.GetString("S292");
            }
        }
        
        public static string Renew {
            get {
                return Instance.GetString("S293");
            }
        }
        
        public static string TVGuide {
            get {
                return Instance.GetString("S294");
            }
        }
        
        public static string Movies {
            get {
                return Instance.GetString("S295");
            }
        }
        
        public static string Directories411 {
            get {
                return Instance.GetString("S296");
            }
        }
        
        public static string Dictionary {
            get {
                return Instance.GetString("S297");
            }
        }
        
        public static string MapsAndDirections {
            get {
                return Instance.GetString("S298");
            }
        }
        
        public static string PortfolioManager {
            get {
                return Instance.GetString("S299");
            }
        }
        
        public static string FlightStatus {
            get {
                return Instance.GetString("S300");
            }
        }
        
        public static string StartingTrial {
            get {
                return Instance.GetString("S301");
            }
        }
        
        public static string TermsStatic1 {
            get {
                return Instance.GetString("S303");
            }
        }
        
        public static string TermsStatic2 {
            get {
                return Instance.GetString("S304");
            }
        }
        
        public static string SecurityCodeText {
            get {
                return Instance.GetString("S305");
            }
        }
        
        public static string FREE {
            get {
                return Instance.GetString("S306");
            }
        }
        
        public static string RenewsFormat {
            get {
                return Instance.GetString("S307");
            }
        }
        
        public static string ExpiresFormat {
            get {
                return Instance.GetString("S308");
            }
        }
        
        public static string NoHistory {
            get {
                return Instance.GetString("S309");
            }
        }
        
        public static string Total {
            get {
                return Instance.GetString("S313");
            }
        }
        
        public static string MissingField {
            get {
                return Instance.GetString("S314");
            }
        }
        
        public static string PurchaseFailed {
            get {
                return Instance.GetString("S316");
            }
        }
        
        public static string PurchaseSuccessful {
            get {
                return Instance.GetString("S317");
            }
        }
        
        public static string Downloading {
            get {
                return Instance.GetString("S318");
            }
        }
        
        public static string Message1 {
            get {
                return Instance.GetString("S319");
            }
        }
        
        public static string Message2 {
            get {
                return Instance.GetString("S320");
            }
        }
        
        public static string Message3A {
            get {
                return Instance.GetString("S321");
            }
        }
        
        public static string Message3B {
            get {
                return Instance.GetString("S322");
            }
        }
        
        public static string Message5 {
            get {
                return Instance.GetString("S323");
            }
        }
        
        public static string Message6 {
            get {
                return Instance.GetString("S324");
            }
        }
        
        public static string Message7 {
            get {
                return Instance.GetString("S325");
            }
        }
        
        public static string Message8 {
            get {
                return Instance.GetString("S326");
            }
        }
        
        public static string Message9 {
            get {
                return Instance.GetString("S327");
            }
        }
        
        public static string Message10 {
            get {
                return Instance.GetString("S328");
            }
        }
        
        public static string ReviewOrder {
            get {
                return Instance.GetString("S329");
            }
        }
        
        public static string ConfirmOrder {
            get {
                return Instance.GetString("S330");
            }
        }
        
        public static string Shipping {
            get {
                return Instance.GetString("S331");
            }
        }
        
        public static string PromotionDiscount {
            get {
                return Instance.GetString("S332");
            }
        }
        
        public static string Tax {
            get {
                return Instance.GetString("S333");
            }
        }
        
        public static string PromotionCodeFormat {
            get {
                return Instance.GetString("S334");
            }
        }
        
        public static string none {
            get {
                return Instance.GetString("S335");
            }
        }
        
        public static string EMailFormat {
            get {
                return Instance.GetString("S336");
            }
        }
        
        public static string PhoneNumberFormat {
            get {
                return Instance.GetString("S337");
            }
        }
        
        public static string Billing {
            get {
                return Instance.GetString("S338");
            }
        }
        
        public static string Name {
            get {
                return Instance.GetString("S339");
            }
        }
        
        public static string BillTo {
            get {
                return Instance.GetString("S340");
            }
        }
        
        public static string ReviewText {
            get {
                return Instance.GetString("S341");
            }
        }
        
        public static string Initializing {
            get {
                return Instance.GetString("S342");
            }
        }
        
        public static string Loading {
            get {
                return Instance.GetString("S343");
            }
        }
        
        public static string OutOfMemoryException {
            get {
                return Instance.GetString("S344");
            }
        }
        
        public static string TimeOutException {
            get {
                return Instance.GetString("S345");
            }
        }
        
        public static string PhoneException {
            get {
                return Instance.GetString("S346");
            }
        }
        
        public static string AccountCreationFailed {
            get {
                return Instance.GetString("S347");
            }
        }
        
        public static string CannotSendEmail {
            get {
                return Instance.GetString("S348");
            }
        }
        
        public static string SetupAccountMsg {
            get {
                return Instance.GetString("S349");
            }
        }
        
        public static string Canada {
            get {
                return Instance.GetString("S453");
            }
        }
        
        public static string UnitedStates {
            get {
                return Instance.GetString("S638");
            }
        }
        
        public static string Info {
            get {
                return Instance.GetString("S655");
            }
        }
        
        public static string Message11 {
            get {
                return Instance.GetString("S656");
            }
        }
        
        public static string Message12 {
            get {
                return Instance.GetString("S657");
            }
        }
        
        public static string UpgradeNow {
            get {
                return Instance.GetString("S658");
            }
        }
        
        public static string TrialExpiration {
            get {
                return Instance.GetString("S659");
            }
        }
        
        public static string Message5t {
            get {
                return Instance.GetString("S660");
            }
        }
        
        public static string Message6t {
            get {
                return Instance.GetString("S661");
            }
        }
        
        public static string AutoUpdateWarning {
            get {
                return Instance.GetString("S663");
            }
        }
        
        public static string Chart {
            get {
                return Instance.GetString("S664");
            }
        }
        
        public static string USCellular {
            get {
                return Instance.GetString("S665");
            }
        }
        
        public static string EMailEntryStatic1 {
            get {
                return Instance.GetString("S666");
            }
        }
        
        public static string Confirm {
            get {
                return Instance.GetString("S667");
            }
        }
        
        public static string PromoCode {
            get {
                return Instance.GetString("S668");
            }
        }
        
        public static string StandardDataFeesApply {
            get {
                return Instance.GetString("S669");
            }
        }
        
        public static string Video {
            get {
                return Instance.GetString("S672");
            }
        }
        
        public static string NoStoryVideoMsg {
            get {
                return Instance.GetString("S673");
            }
        }
        
        public static string EMailVerifyStatic1 {
            get {
                return Instance.GetString("S674");
            }
        }
        
        public static string RenewSubscription {
            get {
                return Instance.GetString("S675");
            }
        }
        
        public static string Message7t {
            get {
                return Instance.GetString("S676");
            }
        }
        
        public static string Language {
            get {
                return Instance.GetString("S677");
            }
        }
        
        public static string French {
            get {
                return Instance.GetString("S678");
            }
        }
        
        public static string Spanish {
            get {
                return Instance.GetString("S679");
            }
        }
        
        public static string German {
            get {
                return Instance.GetString("S680");
            }
        }
        
        public static string Russian {
            get {
                return Instance.GetString("S681");
            }
        }
        
        public static string Arabic {
            get {
                return Instance.GetString("S682");
            }
        }
        
        public static string BellMobility {
            get {
                return Instance.GetString("S683");
            }
        }
        
        public static string UseGPS {
            get {
                return Instance.GetString("S684");
            }
        }
        
        public static string GoToStore {
            get {
                return Instance.GetString("S685");
            }
        }
        
        public static string Share {
            get {
                return Instance.GetString("S687");
            }
        }
        
        public static string FormulaOne {
            get {
                return Instance.GetString("S694");
            }
        }
        
        public static string HockeyNHL {
            get {
                return Instance.GetString("S695");
            }
        }
        
        public static string BaseballMLB {
            get {
                return Instance.GetString("S696");
            }
        }
        
        public static string BasketballNBA {
            get {
                return Instance.GetString("S697");
            }
        }
        
        public static string FootballNFL {
            get {
                return Instance.GetString("S698");
            }
        }
        
        public static string FootballNCAA {
            get {
                return Instance.GetString("S699");
            }
        }
        
        public static string BasketballNCAAMen {
            get {
                return Instance.GetString("S700");
            }
        }
        
        public static string BasketballNCAAWomen {
            get {
                return Instance.GetString("S701");
            }
        }
        
        public static string NASCAR {
            get {
                return Instance.GetString("S702");
            }
        }
        
        public static string Caption {
            get {
                return Instance.GetString("S703");
            }
        }
        
        public static string Sunday {
            get {
                return Instance.GetString("S704");
            }
        }
        
        public static string Monday {
            get {
                return Instance.GetString("S705");
            }
        }
        
        public static string Tuesday {
            get {
                return Instance.GetString("S706");
            }
        }
        
        public static string Wednesday {
            get {
                return Instance.GetString("S707");
            }
        }
        
        public static string Thursday {
            get {
                return Instance.GetString("S708");
            }
        }
        
        public static string Friday {
            get {
                return Instance.GetString("S709");
            }
        }
        
        public static string Saturday {
            get {
                return Instance.GetString("S710");
            }
        }
        
        public static string SundayAbbr {
            get {
                return Instance.GetString("S711");
            }
        }
        
        public static string MondayAbbr {
            get {
                return Instance.GetString("S712");
            }
        }
        
        public static string TuesdayAbbr {
            get {
                return Instance.GetString("S713");
            }
        }
        
        public static string WednesdayAbbr {
            get {
                return Instance.GetString("S714");
            }
        }
        
        public static string ThursdayAbbr {
            get {
                return Instance.GetString("S715");
            }
        }
        
        public static string FridayAbbr {
            get {
                return Instance.GetString("S716");
            }
        }
        
        public static string SaturdayAbbr {
            get {
                return Instance.GetString("S717");
            }
        }
        
        public static string Morning {
            get {
                return Instance.GetString("S718");
            }
        }
        
        public static string Afternoon {
            get {
                return Instance.GetString("S719");
            }
        }
        
        public static string Evening {
            get {
                return Instance.GetString("S720");
            }
        }
        
        public static string Night {
            get {
                return Instance.GetString("S721");
            }
        }
        
        public static string MorningAbbr {
            get {
                return Instance.GetString("S722");
            }
        }
        
        public static string AfternoonAbbr {
            get {
                return Instance.GetString("S723");
            }
        }
        
        public static string EveningAbbr {
            get {
                return Instance.GetString("S724");
            }
        }
        
        public static string NightAbbr {
            get {
                return Instance.GetString("S725");
            }
        }
        
        public static string InvalidStockSymbol {
            get {
                return Instance.GetString("S726");
            }
        }
        
        public static string UpdateAllTurnedOff {
            get {
                return Instance.GetString("S727");
            }
        }
        
        public static string Connecting {
            get {
                return Instance.GetString("S728");
            }
        }
        
        public static string UpdateWhichChannels {
            get {
                return Instance.GetString("S729");
            }
        }
        
        public static string FeaturedSportsNewsTitle {
            get {
                return Instance.GetString("S730");
            }
        }
        
        public static string RedNewsTitle {
            get {
                return Instance.GetString("S731");
            }
        }
        
        public static string WeatherForecast {
            get {
                return Instance.GetString("S732");
            }
        }
        
        public static string SkiReport {
            get {
                return Instance.GetString("S733");
            }
        }
        
        public static string MobileForecast {
            get {
                return Instance.GetString("S734");
            }
        }
        
        public static string PhoneDefault {
            get {
                return Instance.GetString("S735");
            }
        }
        
        public static string UpdateLanguageContentMessage {
            get {
                return Instance.GetString("S736");
            }
        }
        
        public static string AboutString0 {
            get {
                return Instance.GetString("S737");
            }
        }
        
        public static string AboutString1 {
            get {
                return Instance.GetString("S738");
            }
        }
        
        public static string AboutString2 {
            get {
                return Instance.GetString("S739");
            }
        }

        public static string SMSTagLine
        {
            get
            {
                return " - From Pocket Express, http://short.example";
            }
        }

        public static string EmailTagLine
        {
            get
            {
                return "Sent from Pocket Express, visit http://www.product.example for more information or visit http://install.example/gp.php?f=<<phn>>&t=<<recp_phn>> to install directly from your phone!";
            }
        }
    }
}
