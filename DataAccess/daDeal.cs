/*
 * Holds one deal's data as flat private fields. Each field has a public property whose setter
 * stores the value unchanged and whose getter returns it, with no validation, formatting or
 * computation in between. Values are grouped by what they describe: the auto insurance agent and
 * company, the bank, the first trade's lienholder, the buyer, co-buyer, co-owner and co-signor,
 * then the deal with its vehicle, trades, fees, taxes, insurance and profit figures. Nothing here
 * derives one value from another, so whoever loads the object must fill combined strings such as a
 * city-state-zip line or a full name, and those strings keep their stored value if the parts later
 * change. Fields never assigned keep their .NET defaults: null for strings, 0 for numbers, false
 * for bools and DateTime.MinValue for dates.
 */
using System;
using System.Data.SqlClient;
using Pelbeza;

namespace DataAccess
{
    public partial class daDeal
    {
        /* AutoInsuranceAgent fields */
        private string _autoInsuranceAgentName;
        /// <summary>
        /// The agent's address is held both as separate parts and as combined strings, each in its
        /// own field. Assigning a new street therefore leaves _autoInsuranceAgentStreetCityStateZip
        /// holding whatever was stored before.
        /// </summary>
        private string _autoInsuranceAgentStreet;
        private string _autoInsuranceAgentCity;
        private string _autoInsuranceAgentState;
        private string _autoInsuranceAgentZip;
        /// <summary>
        /// Pre-joined city, state and zip, stored as given; nothing in this class builds it from
        /// the three fields above, so the caller chooses its punctuation and spacing.
        /// </summary>
        private string _autoInsuranceAgentCityStateZip;
        private string _autoInsuranceAgentStreetCityStateZip;
        /// <summary>
        /// Phone and fax are strings, so any formatting, separators or leading zeros are kept
        /// exactly as supplied and no digit check is made.
        /// </summary>
        private string _autoInsuranceAgentPhone;
        private string _autoInsuranceAgentFax;

        /* AutoInsuranceAgent properties */
        public string AutoInsuranceAgentName
        {
            // Every property in this class follows this pattern: the setter stores the value as
            // is, and the getter returns it. A null assigned to a string property comes back as
            // null, as does a string property that was never set.
            set { _autoInsuranceAgentName = value; }
            get { return _autoInsuranceAgentName; }
        }
        public string AutoInsuranceAgentStreet
        {
            set { _autoInsuranceAgentStreet = value; }
            get { return _autoInsuranceAgentStreet; }
        }
        public string AutoInsuranceAgentCity
        {
            set { _autoInsuranceAgentCity = value; }
            get { return _autoInsuranceAgentCity; }
        }
        public string AutoInsuranceAgentState
        {
            set { _autoInsuranceAgentState = value; }
            get { return _autoInsuranceAgentState; }
        }
        public string AutoInsuranceAgentZip
        {
            set { _autoInsuranceAgentZip = value; }
            get { return _autoInsuranceAgentZip; }
        }
        public string AutoInsuranceAgentCityStateZip
        {
            set { _autoInsuranceAgentCityStateZip = value; }
            // Returns only what was last assigned to this combined field, not a join of the
            // current city, state and zip properties.
            get { return _autoInsuranceAgentCityStateZip; }
        }
        public string AutoInsuranceAgentStreetCityStateZip
        {
            set { _autoInsuranceAgentStreetCityStateZip = value; }
            get { return _autoInsuranceAgentStreetCityStateZip; }
        }
        public string AutoInsuranceAgentPhone
        {
            set { _autoInsuranceAgentPhone = value; }
            get { return _autoInsuranceAgentPhone; }
        }
        public string AutoInsuranceAgentFax
        {
            set { _autoInsuranceAgentFax = value; }
            get { return _autoInsuranceAgentFax; }
        }

        /* AutoInsuranceCompany fields */
        private string _autoInsuranceCompany;

        /* AutoInsuranceCompany properties */
        public string AutoInsuranceCompany
        {
            // Only the company's name is kept in this group. The numeric _autoInsuranceCompanyID
            // sits with the deal fields further down, and no code here ties that id to this name.
            set { _autoInsuranceCompany = value; }
            get { return _autoInsuranceCompany; }
        }

        /* Bank fields */
        private int _bankID;
        /// <summary>
        /// _bankID is an int, so a deal with no bank assigned reads as 0. The bank's name, address
        /// and phone fields that follow are not looked up from this id by anything in this class.
        /// </summary>
        private string _bankName;
        /// <summary>
        /// Held as a string rather than a number, so leading zeros and any non-digit characters in
        /// the value survive a round trip.
        /// </summary>
        private string _bankFinancialInstitutionNumber;
        private string _bankStreet;
        private string _bankCity;
        private string _bankState;
        private string _bankZip;
        private string _bankCityStateZip;
        private string _bankStreetCityStateZip;
        /// <summary>
        /// The bank has a second, alternate address with the same shape as the primary one: street,
        /// city, state, zip and both combined forms. Neither set falls back to the other when one
        /// is empty or null.
        /// </summary>
        private string _bankAlternateStreet;
        private string _bankAlternateCity;
        private string _bankAlternateState;
        private string _bankAlternateZip;
        private string _bankAlternateCityStateZip;
        private string _bankAlternateStreetCityStateZip;
        private string _bankPhone;
        private string _bankFax;

        /* Bank properties */
        public int BankID
        {
            // Storing a new id does not clear or refresh the bank's name, address or phone fields.
            // A caller that switches a deal to another bank must assign those as well, or they
            // keep the earlier bank's values.
            set { _bankID = value; }
            get { return _bankID; }
        }
        public string BankName
        {
            set { _bankName = value; }
            get { return _bankName; }
        }
        public string BankFinancialInstitutionNumber
        {
            set { _bankFinancialInstitutionNumber = value; }
            get { return _bankFinancialInstitutionNumber; }
        }
        public string BankStreet
        {
            set { _bankStreet = value; }
            get { return _bankStreet; }
        }
        public string BankCity
        {
            set { _bankCity = value; }
            get { return _bankCity; }
        }
        public string BankState
        {
            set { _bankState = value; }
            get { return _bankState; }
        }
        public string BankZip
        {
            set { _bankZip = value; }
            get { return _bankZip; }
        }
        public string BankCityStateZip
        {
            set { _bankCityStateZip = value; }
            get { return _bankCityStateZip; }
        }
        public string BankStreetCityStateZip
        {
            set { _bankStreetCityStateZip = value; }
            get { return _bankStreetCityStateZip; }
        }
        public string BankAlternateStreet
        {
            set { _bankAlternateStreet = value; }
            get { return _bankAlternateStreet; }
        }
        public string BankAlternateCity
        {
            set { _bankAlternateCity = value; }
            get { return _bankAlternateCity; }
        }
        public string BankAlternateState
        {
            set { _bankAlternateState = value; }
            get { return _bankAlternateState; }
        }
        public string BankAlternateZip
        {
            set { _bankAlternateZip = value; }
            get { return _bankAlternateZip; }
        }
        public string BankAlternateCityStateZip
        {
            set { _bankAlternateCityStateZip = value; }
            get { return _bankAlternateCityStateZip; }
        }
        public string BankAlternateStreetCityStateZip
        {
            set { _bankAlternateStreetCityStateZip = value; }
            get { return _bankAlternateStreetCityStateZip; }
        }
        public string BankPhone
        {
            set { _bankPhone = value; }
            get { return _bankPhone; }
        }
        public string BankFax
        {
            set { _bankFax = value; }
            get { return _bankFax; }
        }

        /* Trade1Lienholder fields */
        private int _trade1LienholderID;
        /// <summary>
        /// The lienholder of the first trade-in uses the same layout as the bank's primary block
        /// (id, name, institution number, address parts, both combined address strings, phone and
        /// fax), without an alternate address.
        /// </summary>
        private string _trade1LienholderName;
        private string _trade1LienholderFinancialInstitutionNumber;
        private string _trade1LienholderStreet;
        private string _trade1LienholderCity;
        private string _trade1LienholderState;
        private string _trade1LienholderZip;
        private string _trade1LienholderCityStateZip;
        private string _trade1LienholderStreetCityStateZip;
        private string _trade1LienholderPhone;
        private string _trade1LienholderFax;

        /* Trade1Lienholder properties */
        public int Trade1LienholderID
        {
            // An int id, so a lienholder that was never set reads as 0; the name and address
            // fields below are not tied to it here.
            set { _trade1LienholderID = value; }
            get { return _trade1LienholderID; }
        }
        public string Trade1LienholderName
        {
            set { _trade1LienholderName = value; }
            get { return _trade1LienholderName; }
        }
        public string Trade1LienholderFinancialInstitutionNumber
        {
            set { _trade1LienholderFinancialInstitutionNumber = value; }
            get { return _trade1LienholderFinancialInstitutionNumber; }
        }
        public string Trade1LienholderStreet
        {
            set { _trade1LienholderStreet = value; }
            get { return _trade1LienholderStreet; }
        }
        public string Trade1LienholderCity
        {
            set { _trade1LienholderCity = value; }
            get { return _trade1LienholderCity; }
        }
        public string Trade1LienholderState
        {
            set { _trade1LienholderState = value; }
            get { return _trade1LienholderState; }
        }
        public string Trade1LienholderZip
        {
            set { _trade1LienholderZip = value; }
            get { return _trade1LienholderZip; }
        }
        public string Trade1LienholderCityStateZip
        {
            set { _trade1LienholderCityStateZip = value; }
            get { return _trade1LienholderCityStateZip; }
        }
        public string Trade1LienholderStreetCityStateZip
        {
            set { _trade1LienholderStreetCityStateZip = value; }
            get { return _trade1LienholderStreetCityStateZip; }
        }
        public string Trade1LienholderPhone
        {
            set { _trade1LienholderPhone = value; }
            get { return _trade1LienholderPhone; }
        }
        public string Trade1LienholderFax
        {
            set { _trade1LienholderFax = value; }
            get { return _trade1LienholderFax; }
        }

        /* Customer fields */
        private int _customerID;
        /// <summary>
        /// The buyer's name is kept as parts and as four ready-made orderings: first/middle
        /// initial/last, first/middle/last, last/first/middle initial, and last/first/middle. All
        /// are independent strings, so code that fills the parts must also fill the orderings for
        /// them to match.
        /// </summary>
        private string _buyerLastName;
        private string _buyerFirstName;
        private string _buyerMiddleName;
        /// <summary>
        /// The middle initial has its own field and is not cut from _buyerMiddleName; the two can
        /// be set separately.
        /// </summary>
        private string _buyerMiddleInitial;
        private string _buyerFirstNameMiddleInitialLastName;
        private string _buyerFirstNameMiddleNameLastName;
        private string _buyerLastNameFirstNameMiddleInitial;
        private string _buyerLastNameFirstNameMiddleName;
        private string _buyerGender;
        /// <summary>
        /// Date of birth, its string form and the age are three separate fields. The string is not
        /// formatted from the date and the age is not computed from it, so all three must be
        /// assigned together to agree. An unset date reads as DateTime.MinValue and an unset age as
        /// 0.
        /// </summary>
        private DateTime _buyerDateOfBirth;
        private string _buyerDateOfBirthString;
        private int _buyerAge;
        /// <summary>
        /// Tax identification number and driver's license number are stored as strings, so leading
        /// zeros are kept and no format is checked.
        /// </summary>
        private string _buyerTaxIdentificationNumber;
        private string _buyerDriversLicenseNumber;
        private string _buyerStreet;
        private string _buyerCity;
        private string _buyerState;
        private string _buyerZip;
        private string _buyerCityStateZip;
        private string _buyerStreetCityStateZip;
        /// <summary>
        /// County and county code are separate strings; the code is not looked up from the county
        /// name, and as a string it keeps any leading zeros.
        /// </summary>
        private string _buyerCounty;
        private string _buyerCountyCode;
        private string _buyerHomePhone;
        private string _buyerWorkPhone;
        private string _buyerCellPhone;
        private string _buyerEmail;
        /// <summary>
        /// These two fields hold the buyer's and co-buyer's names already joined, in the
        /// middle-initial and full-middle-name styles. They are not built from the individual name
        /// fields, so they must be set alongside them.
        /// </summary>
        private string _buyerFirstNameMiddleInitialLastName_CoBuyerFirstNameMiddleInitialLastName;
        private string _buyerFirstNameMiddleNameLastName_CoBuyerFirstNameMiddleNameLastName;
        /// <summary>
        /// The co-buyer block repeats the buyer's shape, except that it has no last-name-first
        /// orderings, no county code, no phone numbers and no email.
        /// </summary>
        private string _coBuyerLastName;
        private string _coBuyerFirstName;
        private string _coBuyerMiddleName;
        private string _coBuyerMiddleInitial;
        private string _coBuyerFirstNameMiddleInitialLastName;
        private string _coBuyerFirstNameMiddleNameLastName;
        private string _coBuyerGender;
        /// <summary>
        /// As with the buyer, the co-buyer's date, date string and age are stored independently and
        /// are not kept in step by this class.
        /// </summary>
        private DateTime _coBuyerDateOfBirth;
        private string _coBuyerDateOfBirthString;
        private int _coBuyerAge;
        private string _coBuyerTaxIdentificationNumber;
        private string _coBuyerDriversLicenseNumber;
        private string _coBuyerStreet;
        private string _coBuyerCity;
        private string _coBuyerState;
        private string _coBuyerZip;
        private string _coBuyerCounty;
        private string _coBuyerCityStateZip;
        private string _coBuyerStreetCityStateZip;
        /// <summary>
        /// The co-owner block carries all four name orderings and three phone numbers like the
        /// buyer, but has no age, email or county code field.
        /// </summary>
        private string _coOwnerLastName;
        private string _coOwnerFirstName;
        private string _coOwnerMiddleName;
        private string _coOwnerMiddleInitial;
        private string _coOwnerFirstNameMiddleInitialLastName;
        private string _coOwnerFirstNameMiddleNameLastName;
        private string _coOwnerLastNameFirstNameMiddleInitial;
        private string _coOwnerLastNameFirstNameMiddleName;
        private string _coOwnerGender;
        private DateTime _coOwnerDateOfBirth;
        private string _coOwnerDateOfBirthString;
        /// <summary>
        /// Joined buyer plus co-owner names, parallel to the buyer plus co-buyer pair above. Both
        /// pairs are separate fields, so a deal can hold a co-buyer and a co-owner at once.
        /// </summary>
        private string _buyerFirstNameMiddleInitialLastName_CoOwnerFirstNameMiddleInitialLastName;
        private string _buyerFirstNameMiddleNameLastName_CoOwnerFirstNameMiddleNameLastName;
        private string _coOwnerTaxIdentificationNumber;
        private string _coOwnerDriversLicenseNumber;
        private string _coOwnerStreet;
        private string _coOwnerCity;
        private string _coOwnerState;
        private string _coOwnerZip;
        private string _coOwnerCityStateZip;
        private string _coOwnerStreetCityStateZip;
        private string _coOwnerCounty;
        private string _coOwnerHomePhone;
        private string _coOwnerWorkPhone;
        private string _coOwnerCellPhone;
        /// <summary>
        /// The co-signor keeps only name parts, gender and a four-part address, with no middle
        /// initial, no combined name or address strings, and no date of birth.
        /// </summary>
        private string _coSignorLastName;
        private string _coSignorFirstName;
        private string _coSignorMiddleName;
        private string _coSignorGender;
        private string _coSignorStreet;
        private string _coSignorCity;
        private string _coSignorState;
        private string _coSignorZip;

        /* Customer properties */
        public int CustomerID
        {
            // A single customer id covers the whole group of buyer, co-buyer, co-owner and
            // co-signor fields in this class. None of those other people has an id field of their
            // own here.
            set { _customerID = value; }
            get { return _customerID; }
        }
        public string BuyerLastName
        {
            set { _buyerLastName = value; }
            get { return _buyerLastName; }
        }
        public string BuyerFirstName
        {
            set { _buyerFirstName = value; }
            get { return _buyerFirstName; }
        }
        public string BuyerMiddleName
        {
            set { _buyerMiddleName = value; }
            get { return _buyerMiddleName; }
        }
        public string BuyerMiddleInitial
        {
            set { _buyerMiddleInitial = value; }
            get { return _buyerMiddleInitial; }
        }
        public string BuyerFirstNameMiddleInitialLastName
        {
            set { _buyerFirstNameMiddleInitialLastName = value; }
            get { return _buyerFirstNameMiddleInitialLastName; }
        }
        public string BuyerFirstNameMiddleNameLastName
        {
            set { _buyerFirstNameMiddleNameLastName = value; }
            get { return _buyerFirstNameMiddleNameLastName; }
        }
        public string BuyerLastNameFirstNameMiddleInitial
        {
            set { _buyerLastNameFirstNameMiddleInitial = value; }
            get { return _buyerLastNameFirstNameMiddleInitial; }
        }
        public string BuyerLastNameFirstNameMiddleName
        {
            set { _buyerLastNameFirstNameMiddleName = value; }
            get { return _buyerLastNameFirstNameMiddleName; }
        }
        public string BuyerGender
        {
            set { _buyerGender = value; }
            get { return _buyerGender; }
        }
        public DateTime BuyerDateOfBirth
        {
            // DateTime is a value type, so this property never returns null. Callers testing
            // whether a birth date was supplied must compare against DateTime.MinValue or another
            // agreed value, not null.
            set { _buyerDateOfBirth = value; }
            get { return _buyerDateOfBirth; }
        }
        public string BuyerDateOfBirthString
        {
            set { _buyerDateOfBirthString = value; }
            get { return _buyerDateOfBirthString; }
        }
        public int BuyerAge
        {
            // The setter accepts any int, including 0 or a negative value. It is not checked
            // against BuyerDateOfBirth.
            set { _buyerAge = value; }
            get { return _buyerAge; }
        }
        public string BuyerTaxIdentificationNumber
        {
            set { _buyerTaxIdentificationNumber = value; }
            get { return _buyerTaxIdentificationNumber; }
        }
        public string BuyerDriversLicenseNumber
        {
            set { _buyerDriversLicenseNumber = value; }
            get { return _buyerDriversLicenseNumber; }
        }
        public string BuyerStreet
        {
            set { _buyerStreet = value; }
            get { return _buyerStreet; }
        }
        public string BuyerCity
        {
            set { _buyerCity = value; }
            get { return _buyerCity; }
        }
        public string BuyerState
        {
            set { _buyerState = value; }
            get { return _buyerState; }
        }
        public string BuyerZip
        {
            set { _buyerZip = value; }
            get { return _buyerZip; }
        }
        public string BuyerCityStateZip
        {
            set { _buyerCityStateZip = value; }
            get { return _buyerCityStateZip; }
        }
        public string BuyerStreetCityStateZip
        {
            set { _buyerStreetCityStateZip = value; }
            get { return _buyerStreetCityStateZip; }
        }
        public string BuyerCounty
        {
            set { _buyerCounty = value; }
            get { return _buyerCounty; }
        }
        public string BuyerCountyCode
        {
            set { _buyerCountyCode = value; }
            get { return _buyerCountyCode; }
        }
        public string BuyerHomePhone
        {
            set { _buyerHomePhone = value; }
            get { return _buyerHomePhone; }
        }
        public string BuyerWorkPhone
        {
            set { _buyerWorkPhone = value; }
            get { return _buyerWorkPhone; }
        }
        public string BuyerCellPhone
        {
            set { _buyerCellPhone = value; }
            get { return _buyerCellPhone; }
        }
        public string BuyerEmail
        {
            set { _buyerEmail = value; }
            get { return _buyerEmail; }
        }
        public string BuyerFirstNameMiddleInitialLastName_CoBuyerFirstNameMiddleInitialLastName
        {
            // Returns the joined buyer and co-buyer name exactly as last assigned; changing either
            // person's name parts does not update it.
            set { _buyerFirstNameMiddleInitialLastName_CoBuyerFirstNameMiddleInitialLastName = value; }
            get { return _buyerFirstNameMiddleInitialLastName_CoBuyerFirstNameMiddleInitialLastName; }
        }
        public string BuyerFirstNameMiddleNameLastName_CoBuyerFirstNameMiddleNameLastName
        {
            set { _buyerFirstNameMiddleNameLastName_CoBuyerFirstNameMiddleNameLastName = value; }
            get { return _buyerFirstNameMiddleNameLastName_CoBuyerFirstNameMiddleNameLastName; }
        }
        public string CoBuyerLastName
        {
            set { _coBuyerLastName = value; }
            get { return _coBuyerLastName; }
        }
        public string CoBuyerFirstName
        {
            set { _coBuyerFirstName = value; }
            get { return _coBuyerFirstName; }
        }
        public string CoBuyerMiddleName
        {
            set { _coBuyerMiddleName = value; }
            get { return _coBuyerMiddleName; }
        }
        public string CoBuyerMiddleInitial
        {
            set { _coBuyerMiddleInitial = value; }
            get { return _coBuyerMiddleInitial; }
        }
        public string CoBuyerFirstNameMiddleInitialLastName
        {
            set { _coBuyerFirstNameMiddleInitialLastName = value; }
            get { return _coBuyerFirstNameMiddleInitialLastName; }
        }
        public string CoBuyerFirstNameMiddleNameLastName
        {
            set { _coBuyerFirstNameMiddleNameLastName = value; }
            get { return _coBuyerFirstNameMiddleNameLastName; }
        }
        public string CoBuyerGender
        {
            set { _coBuyerGender = value; }
            get { return _coBuyerGender; }
        }
        public DateTime CoBuyerDateOfBirth
        {
            // Same rule as the buyer's date: never null, DateTime.MinValue when never assigned,
            // and unrelated to CoBuyerDateOfBirthString and CoBuyerAge unless the caller keeps
            // them aligned.
            set { _coBuyerDateOfBirth = value; }
            get { return _coBuyerDateOfBirth; }
        }
        public string CoBuyerDateOfBirthString
        {
            set { _coBuyerDateOfBirthString = value; }
            get { return _coBuyerDateOfBirthString; }
        }
        public int CoBuyerAge
        {
            set { _coBuyerAge = value; }
            get { return _coBuyerAge; }
        }
        public string CoBuyerTaxIdentificationNumber
        {
            set { _coBuyerTaxIdentificationNumber = value; }
            get { return _coBuyerTaxIdentificationNumber; }
        }
        public string CoBuyerDriversLicenseNumber
        {
            set { _coBuyerDriversLicenseNumber = value; }
            get { return _coBuyerDriversLicenseNumber; }
        }
        public string CoBuyerStreet
        {
            set { _coBuyerStreet = value; }
            get { return _coBuyerStreet; }
        }
        public string CoBuyerCity
        {
            set { _coBuyerCity = value; }
            get { return _coBuyerCity; }
        }
        public string CoBuyerState
        {
            set { _coBuyerState = value; }
            get { return _coBuyerState; }
        }
        public string CoBuyerZip
        {
            set { _coBuyerZip = value; }
            get { return _coBuyerZip; }
        }
        public string CoBuyerCounty
        {
            set { _coBuyerCounty = value; }
            get { return _coBuyerCounty; }
        }
        public string CoBuyerCityStateZip
        {
            set { _coBuyerCityStateZip = value; }
            get { return _coBuyerCityStateZip; }
        }
        public string CoBuyerStreetCityStateZip
        {
            set { _coBuyerStreetCityStateZip = value; }
            get { return _coBuyerStreetCityStateZip; }
        }
        public string CoOwnerLastName
        {
            set { _coOwnerLastName = value; }
            get { return _coOwnerLastName; }
        }
        public string CoOwnerFirstName
        {
            set { _coOwnerFirstName = value; }
            get { return _coOwnerFirstName; }
        }
        public string CoOwnerMiddleName
        {
            set { _coOwnerMiddleName = value; }
            get { return _coOwnerMiddleName; }
        }
        public string CoOwnerMiddleInitial
        {
            set { _coOwnerMiddleInitial = value; }
            get { return _coOwnerMiddleInitial; }
        }
        public string CoOwnerFirstNameMiddleInitialLastName
        {
            set { _coOwnerFirstNameMiddleInitialLastName = value; }
            get { return _coOwnerFirstNameMiddleInitialLastName; }
        }
        public string CoOwnerFirstNameMiddleNameLastName
        {
            set { _coOwnerFirstNameMiddleNameLastName = value; }
            get { return _coOwnerFirstNameMiddleNameLastName; }
        }
        public string CoOwnerLastNameFirstNameMiddleInitial
        {
            set { _coOwnerLastNameFirstNameMiddleInitial = value; }
            get { return _coOwnerLastNameFirstNameMiddleInitial; }
        }
        public string CoOwnerLastNameFirstNameMiddleName
        {
            set { _coOwnerLastNameFirstNameMiddleName = value; }
            get { return _coOwnerLastNameFirstNameMiddleName; }
        }
        public string CoOwnerGender
        {
            set { _coOwnerGender = value; }
            get { return _coOwnerGender; }
        }
        public DateTime CoOwnerDateOfBirth
        {
            // The co-owner has a date and its string form but no age field, so any age for this
            // person has to be worked out by the caller from the date.
            set { _coOwnerDateOfBirth = value; }
            get { return _coOwnerDateOfBirth; }
        }
        public string CoOwnerDateOfBirthString
        {
            set { _coOwnerDateOfBirthString = value; }
            get { return _coOwnerDateOfBirthString; }
        }
        public string BuyerFirstNameMiddleInitialLastName_CoOwnerFirstNameMiddleInitialLastName
        {
            set { _buyerFirstNameMiddleInitialLastName_CoOwnerFirstNameMiddleInitialLastName = value; }
            // Returns the joined buyer and co-owner name as stored, with no link to the current
            // buyer or co-owner name parts.
            get { return _buyerFirstNameMiddleInitialLastName_CoOwnerFirstNameMiddleInitialLastName; }
        }
        public string BuyerFirstNameMiddleNameLastName_CoOwnerFirstNameMiddleNameLastName
        {
            set { _buyerFirstNameMiddleNameLastName_CoOwnerFirstNameMiddleNameLastName = value; }
            get { return _buyerFirstNameMiddleNameLastName_CoOwnerFirstNameMiddleNameLastName; }
        }
        public string CoOwnerTaxIdentificationNumber
        {
            set { _coOwnerTaxIdentificationNumber = value; }
            get { return _coOwnerTaxIdentificationNumber; }
        }
        public string CoOwnerDriversLicenseNumber
        {
            set { _coOwnerDriversLicenseNumber = value; }
            get { return _coOwnerDriversLicenseNumber; }
        }
        public string CoOwnerStreet
        {
            set { _coOwnerStreet = value; }
            get { return _coOwnerStreet; }
        }
        public string CoOwnerCity
        {
            set { _coOwnerCity = value; }
            get { return _coOwnerCity; }
        }
        public string CoOwnerState
        {
            set { _coOwnerState = value; }
            get { return _coOwnerState; }
        }
        public string CoOwnerZip
        {
            set { _coOwnerZip = value; }
            get { return _coOwnerZip; }
        }
        public string CoOwnerCityStateZip
        {
            set { _coOwnerCityStateZip = value; }
            get { return _coOwnerCityStateZip; }
        }
        public string CoOwnerStreetCityStateZip
        {
            set { _coOwnerStreetCityStateZip = value; }
            get { return _coOwnerStreetCityStateZip; }
        }
        public string CoOwnerCounty
        {
            set { _coOwnerCounty = value; }
            get { return _coOwnerCounty; }
        }
        public string CoOwnerHomePhone
        {
            set { _coOwnerHomePhone = value; }
            get { return _coOwnerHomePhone; }
        }
        public string CoOwnerWorkPhone
        {
            set { _coOwnerWorkPhone = value; }
            get { return _coOwnerWorkPhone; }
        }
        public string CoOwnerCellPhone
        {
            set { _coOwnerCellPhone = value; }
            get { return _coOwnerCellPhone; }
        }

        #region Deal fields

        /* Deal fields */
        private int _dealID;
        /// <summary>
        /// The deal links to many other records by int ids: agent, insurance company, trades,
        /// salesman, warranty and insurance companies, tax formula, fee set and payoff vehicle.
        /// Each reads as 0 until assigned, and names stored next to an id are separate fields that
        /// are never looked up from it.
        /// </summary>
        private int _autoInsuranceAgentID;
        private int _autoInsuranceCompanyID;
        /// <summary>
        /// The deal holds at most two trade-ins through these numbered fields, each with its own
        /// vehicle id and stock number.
        /// </summary>
        private int _trade1VehicleID;
        private string _trade1StockNumber;
        private int _trade2VehicleID;
        private string _trade2StockNumber;
        /// <summary>
        /// Salesman id, name parts and the joined first/middle initial/last name are independent.
        /// There is no middle-name field, so the joined name is the only place a middle initial can
        /// appear.
        /// </summary>
        private int _salesmanID;
        private string _salesmanFirstName;
        private string _salesmanLastName;
        private string _salesmanFirstNameMiddleInitialLastName;
        /// <summary>
        /// A byte, so only 0 to 255 fit. Assigning from an int needs an explicit cast, which wraps
        /// silently in an unchecked context or throws OverflowException in a checked one.
        /// </summary>
        private byte _financeType;
        private DateTime _houseLoanPayoffDate;
        private string _salesType;
        private string _salesSource;
        /// <summary>
        /// Money amounts in this part of the class are double, while the cost and profit figures
        /// further down are decimal. C# has no implicit conversion between double and decimal, so
        /// arithmetic that mixes the two needs explicit casts.
        /// </summary>
        private double _salesCommission;
        private double _houseLoanPickupAmount;
        /// <summary>
        /// Stored as a byte, so a count above 255 cannot be held. For example, casting 300 in an
        /// unchecked context stores 44.
        /// </summary>
        private byte _numberOfHouseLoanPickupPayments;
        private string _lifeDisabilityFactorsSet;
        private string _disabilityInsuranceType;
        private string _lifeInsuranceType;
        /// <summary>
        /// Terms are doubles, so a fractional term such as 36.5 is representable; no unit or range
        /// is enforced here.
        /// </summary>
        private double _disabilityInsuranceTerm;
        private double _lifeInsuranceTerm;
        private DateTime _loanDate;
        private double _loanTerm;
        /// <summary>
        /// The year length in days is stored, not derived from _loanDate. Whatever value is
        /// assigned is the one callers read back.
        /// </summary>
        private double _yearLengthInDays;
        private string _bankCompoundingPeriod;
        /// <summary>
        /// Int16 holds −32768 to 32767; assigning a larger int requires a cast and wraps or throws
        /// depending on the checked context.
        /// </summary>
        private Int16 _daysToFirstPayment;
        /// <summary>
        /// Nominal rate, retention rate and prepaid finance charge are plain doubles; nothing here
        /// fixes whether a rate is a fraction or a percentage.
        /// </summary>
        private double _nominalRate;
        private double _retentionRate;
        private double _prepaidFinanceCharge;
        private string _lifeDisabilityCoverage;
        /// <summary>
        /// The six coverage flags are independent booleans that default to false. Setting a single
        /// flag does not clear the joint one, and the single-or-joint flags are their own fields
        /// rather than the OR of the other two.
        /// </summary>
        private bool _singleLifeCoverage;
        private bool _jointLifeCoverage;
        private bool _singleOrJointLifeCoverage;
        private bool _singleDisabilityCoverage;
        private bool _jointDisabilityCoverage;
        private bool _singleOrJointDisabilityCoverage;
        /// <summary>
        /// Local and state tax percentages are separate doubles; neither is combined with the other
        /// or applied to a price here.
        /// </summary>
        private double _localTaxPercentage;
        /// <summary>
        /// Effective rate, finance charge, amount financed, total of payments and payment are
        /// stored results, not computed values. Nothing in this class checks that they agree with
        /// each other or with the rate and term fields.
        /// </summary>
        private double _effectiveRate;
        private double _financeCharge;
        private double _amountFinanced;
        private double _totalOfPayments;
        private double _tradeAllowance;
        private double _totalACV;
        private double _vsi;
        private double _payment;
        private double _paymentsPerYear;
        private string _autoInsurancePolicyNumber;
        /// <summary>
        /// Insurance effective and expiration dates are DateTime values, so unset ones read as
        /// DateTime.MinValue, and the class does not require the effective date to come first.
        /// </summary>
        private DateTime _autoInsuranceEffectiveDate;
        private DateTime _autoInsuranceExpirationDate;
        private double _autoInsuranceCollisionDeductible;
        private double _autoInsuranceComprehensiveDeductible;
        private int _extendedWarrantyCompanyID;
        private string _extendedWarrantyCompanyName;
        /// <summary>
        /// Warranty months use Int16 and warranty miles use int, so the months field overflows
        /// above 32767 while the miles field does not.
        /// </summary>
        private Int16 _extendedWarrantyMonths;
        private int _extendedWarrantyMiles;
        private int _gapInsuranceCompanyID;
        private string _gapInsuranceCompanyName;
        private int _lifeDisabilityCompanyID;
        private string _lifeDisabilityCompanyName;
        private int _otherInsuranceCompanyID;
        private string _otherInsuranceCompanyName;
        /// <summary>
        /// The tax formula id, its jurisdiction and its description are separate fields; changing
        /// the id leaves the two strings as they were.
        /// </summary>
        private int _salesTaxFormulaID;
        private string _salesTaxJurisdiction;
        private string _salesTaxFormulaDescription;
        private double _stateTaxPercentage;
        /// <summary>
        /// Plate type is a byte and new plate is an int, both with meanings this class does not
        /// define; plate number is a string and the plate expiration date a DateTime.
        /// </summary>
        private byte _plateType;
        private int _newPlate;
        private string _plateNumber;
        private DateTime _plateExpirationDate;
        private int _feeSetID;
        private string _notes;
        /// <summary>
        /// Ten numbered state fee slots and, below, ten dealer fee slots. The totals in
        /// _totalStateFees, _totalDealershipFees and _totalFees are stored separately and are not
        /// summed from these slots here.
        /// </summary>
        private double _stateFee1;
        private double _stateFee2;
        private double _stateFee3;
        private double _stateFee4;
        private double _stateFee5;
        private double _stateFee6;
        private double _stateFee7;
        private double _stateFee8;
        private double _stateFee9;
        private double _stateFee10;
        private double _dealerFee1;
        private double _dealerFee2;
        private double _dealerFee3;
        private double _dealerFee4;
        private double _dealerFee5;
        private double _dealerFee6;
        private double _dealerFee7;
        private double _dealerFee8;
        private double _dealerFee9;
        private double _dealerFee10;
        /// <summary>
        /// Four numbered loan-down totals, four sale-price totals and five down totals are stored
        /// side by side with no relationship among them enforced by this class.
        /// </summary>
        private double _totalLoanDown1;
        private double _totalLoanDown2;
        private double _totalLoanDown3;
        private double _totalLoanDown4;
        private double _totalSalePrice1;
        private double _totalSalePrice2;
        private double _totalSalePrice3;
        private double _totalSalePrice4;
        /// <summary>
        /// Trade equity for each trade and _negativeTradeEquity are separate doubles; a negative
        /// equity value is not moved into _negativeTradeEquity automatically.
        /// </summary>
        private double _tradeEquity1;
        private double _tradeEquity2;
        private double _negativeTradeEquity;
        private double _totalDown1;
        private double _totalDown2;
        private double _totalDown3;
        private double _totalDown4;
        private double _totalDown5;
        /// <summary>
        /// The payment due dates are DateTime, but the coverage termination dates and the warranty
        /// expiration date below are strings. Those hold whatever text was assigned and must be
        /// parsed before they can be compared as dates.
        /// </summary>
        private DateTime _dueDateOfFirstPayment;
        private string _lifeCoverageTerminationDate;
        private string _disabilityCoverageTerminationDate;
        private double _initialAmountOfLifeInsuranceCoverage;
        private double _totalAmountOfDisabilityInsuranceCoverage;
        private DateTime _dueDateOfLastPayment;
        private string _extendedWarrantyExpirationDate;
        /// <summary>
        /// Expiration mileage is an int, separate from the string date above, and it is not derived
        /// from _extendedWarrantyMiles.
        /// </summary>
        private int _extendedWarrantyExpirationMileage;
        /// <summary>
        /// The dealer's details are held per deal: name, _dealerDin, street, two extra address
        /// lines, city, state, zip, both combined address strings, phone and fax.
        /// </summary>
        private string _dealerName;
        private string _dealerDin;
        private string _dealerStreet;
        private string _dealerAddress2;
        private string _dealerAddress3;
        private string _dealerCity;
        private string _dealerState;
        private string _dealerZip;
        private string _dealerCityStateZip;
        private string _dealerStreetCityStateZip;
        private string _dealerPhone;
        private string _dealerFax;
        /// <summary>
        /// Sales, profit and cost figures from here on use decimal, which stores decimal fractions
        /// exactly, unlike the double amounts above. _totalProfit is not summed from the individual
        /// profit fields here.
        /// </summary>
        private decimal _vehicleSales;
        private decimal _vehicleProfit;
        private decimal _totalProfit;
        private decimal _extendedWarrantyProfit;
        private decimal _lifeDisabilityProfit;
        private decimal _gapInsuranceProfit;
        private decimal _otherInsuranceProfit;
        private decimal _fIProfit;
        private decimal _notaryProfit;
        /// <summary>
        /// _daysInInventory is stored as an int and is not computed from _inDate or _deliveryDate
        /// in this class.
        /// </summary>
        private DateTime _inDate;
        /// <summary>
        /// Delivered status is an int whose values this class neither defines nor checks; the trade
        /// vehicles have matching fields of their own.
        /// </summary>
        private int _deliveredStatus;
        private int _daysInInventory;
        private string _acquiredFrom;
        private string _stockNumber;
        /// <summary>
        /// The model year is an Int16, and _twoDigitYear is a separate string that is not cut from
        /// it. For example, a year of 2015 does not set _twoDigitYear to "15" here.
        /// </summary>
        private Int16 _year;
        private string _twoDigitYear;
        private string _make;
        private string _model;
        private string _series;
        /// <summary>
        /// _makeModel and _yearMakeModel are pre-joined strings, not built from _year, _make and
        /// _model.
        /// </summary>
        private string _makeModel;
        private string _yearMakeModel;
        private string _style;
        private string _color;
        /// <summary>
        /// Cylinders are a byte for the sold vehicle but Int16 for both trades. Copying a trade's
        /// value into the sold vehicle's field therefore needs an explicit cast, while the other
        /// direction converts implicitly.
        /// </summary>
        private byte _cylinders;
        /// <summary>
        /// Mileage is a string, with two further strings for a split form; none of the three is
        /// derived from another.
        /// </summary>
        private string _mileage;
        private string _mileageDistributed1;
        private string _mileageDistributed2;
        private string _title;
        /// <summary>
        /// The VIN string and its two split strings are independent, and no length or character
        /// check is made here.
        /// </summary>
        private string _vin;
        private string _vinDistributed1;
        private string _vinDistributed2;
        /// <summary>
        /// Gross weight rating and empty weight are ints for the sold vehicle but Int16 for the
        /// trades. A weight above 32767 fits only the sold vehicle's fields.
        /// </summary>
        private int _gvwr;
        private int _emptyWeight;
        /// <summary>
        /// The asking price is a double for the sold vehicle but a decimal for each trade, so
        /// moving a price between them needs an explicit conversion.
        /// </summary>
        private double _askingPrice;
        /// <summary>
        /// Eight numbered feature slots, matched by eight per trade; unused slots stay null unless
        /// set.
        /// </summary>
        private string _feature1;
        private string _feature2;
        private string _feature3;
        private string _feature4;
        private string _feature5;
        private string _feature6;
        private string _feature7;
        private string _feature8;
        /// <summary>
        /// Pack is a decimal, as are the vehicle's in cost, added cost and total cost below.
        /// </summary>
        private decimal _pack;
        /// <summary>
        /// A plain bool that defaults to false when never set.
        /// </summary>
        private bool _consignment;
        /// <summary>
        /// _totalCost is stored, not computed as _inCost plus _addedCost.
        /// </summary>
        private decimal _inCost;
        private decimal _addedCost;
        private decimal _totalCost;
        /// <summary>
        /// The first trade's vehicle block mirrors the sold vehicle's fields. Its stock number
        /// lives in _trade1StockNumber above, and it has its own lienholder group near the top of
        /// the class.
        /// </summary>
        private DateTime _trade1InDate;
        private int _trade1DeliveredStatus;
        private string _trade1AcquiredFrom;
        private Int16 _trade1Year;
        private string _trade1TwoDigitYear;
        private string _trade1Make;
        private string _trade1Model;
        private string _trade1Series;
        private string _trade1MakeModel;
        private string _trade1YearMakeModel;
        private string _trade1Style;
        private string _trade1Color;
        private Int16 _trade1Cylinders;
        private string _trade1Mileage;
        private string _trade1MileageDistributed1;
        private string _trade1MileageDistributed2;
        private Int16 _trade1EmptyWeight;
        private string _trade1Title;
        private string _trade1Vin;
        private string _trade1VinDistributed1;
        private string _trade1VinDistributed2;
        private Int16 _trade1GVWR;
        private decimal _trade1AskingPrice;
        private string _trade1Feature1;
        private string _trade1Feature2;
        private string _trade1Feature3;
        private string _trade1Feature4;
        private string _trade1Feature5;
        private string _trade1Feature6;
        private string _trade1Feature7;
        private string _trade1Feature8;
        private decimal _trade1Pack;
        /// <summary>
        /// The second trade repeats the first trade's field set and types, with the same Int16 and
        /// decimal choices.
        /// </summary>
        private DateTime _trade2InDate;
        private int _trade2DeliveredStatus;
        private string _trade2AcquiredFrom;
        private Int16 _trade2Year;
        private string _trade2TwoDigitYear;
        private string _trade2Make;
        private string _trade2Series;
        private string _trade2Model;
        private string _trade2MakeModel;
        private string _trade2YearMakeModel;
        private string _trade2Style;
        private string _trade2Color;
        private Int16 _trade2Cylinders;
        private string _trade2Mileage;
        private string _trade2MileageDistributed1;
        private string _trade2MileageDistributed2;
        private Int16 _trade2EmptyWeight;
        private string _trade2Title;
        private string _trade2Vin;
        private string _trade2VinDistributed1;
        private string _trade2VinDistributed2;
        private Int16 _trade2GVWR;
        private decimal _trade2AskingPrice;
        private string _trade2Feature1;
        private string _trade2Feature2;
        private string _trade2Feature3;
        private string _trade2Feature4;
        private string _trade2Feature5;
        private string _trade2Feature6;
        private string _trade2Feature7;
        private string _trade2Feature8;
        private decimal _trade2Pack;
        private double _dueOnDelivery;
        private double _salesTax;
        private double _otherTax1;
        /// <summary>
        /// Each trade's value is a double, kept apart from _totalACV and _tradeAllowance, which are
        /// not summed from these two here.
        /// </summary>
        private double _trade1ACV;
        private double _trade2ACV;
        /// <summary>
        /// Premiums for life, disability, gap and other insurance are doubles. The matching costs
        /// further down are separate fields, and no profit is derived from the difference in this
        /// class.
        /// </summary>
        private double _lifeInsurancePremium;
        private double _disabilityInsurancePremium;
        private double _gapInsurancePremium;
        private double _otherInsurancePremium;
        /// <summary>
        /// Fee totals are stored values. For instance, assigning 50 to _stateFee1 leaves
        /// _totalStateFees unchanged until the caller updates it.
        /// </summary>
        private double _totalStateFees;
        private double _totalDealershipFees;
        private double _totalFees;
        private double _rebate;
        private double _salesPrice;
        private double _salesDiscount;
        private double _cashDown;
        private double _extendedWarranty;
        private DateTime _deliveryDate;
        /// <summary>
        /// Payoff amount and the id of the vehicle it applies to are separate fields; a payoff of 0
        /// with a nonzero vehicle id is not rejected.
        /// </summary>
        private double _payoff;
        private int _payoffVehicleID;
        private double _overAllowance;
        /// <summary>
        /// Costs for warranty, life and disability, gap and other insurance, plus dealer reserve,
        /// are doubles, while the matching profit fields above are decimals.
        /// </summary>
        private double _extendedWarrantyCost;
        private double _lifeDisabilityCost;
        private double _gapInsuranceCost;
        private double _otherInsuranceCost;
        private double _dealerReserve;
        /// <summary>
        /// A bool that defaults to false; this class sets it only through whatever caller assigns
        /// it, and nothing here reads it.
        /// </summary>
        private bool _inCostOverride;

        #endregion
    }
}
