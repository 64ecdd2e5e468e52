/*
 * Holds the parts of one postal address and converts between Google address rel URIs and
 * AddressType. An address is built either from five plain strings or copied from a GData
 * StructuredPostalAddress. LotusFields gives, for each AddressType, the Notes item names for the
 * same five parts, so a caller can move an address between a Google contact and a Notes document
 * part by part.
 */
using System.Collections.Generic;

namespace ValbeRix.Contacs
{
    class Address
    {
        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }
        protected string _country;

        public string Postcode
        {
            get { return _postcode; }
            set { _postcode = value; }
        }
        protected string _postcode;

        public string Region
        {
            get { return _region; }
            set { _region = value; }
        }
        protected string _region;

        public string City
        {
            get { return _city; }
            set { _city = value; }
        }
        protected string _city;

        public string Street
        {
            get { return _street; }
            set { _street = value; }
        }
        protected string _street;

        public string FormattedAddress
        {
            get { return _formattedAddress; }
            set { _formattedAddress = value; }
        }
        protected string _formattedAddress;

        /// <summary>
        /// FormattedAddress stays null on this path, because only the GData constructor fills it.
        /// </summary>
        public Address(string country, string postcode, string region, string city, string street)
        {
            _country = country;
            _postcode = postcode;
            _region = region;
            _city = city;
            _street = street;
        }

        /// <summary>
        /// Copies the five parts and the formatted text exactly as GData holds them, with no
        /// trimming or defaults, so empty or null parts carry over unchanged.
        /// </summary>
        public Address(global::Google.GData.Extensions.StructuredPostalAddress addr)
        {
            _country = addr.Country;
            _postcode = addr.Postcode;
            _region = addr.Region;
            _city = addr.City;
            _street = addr.Street;
            _formattedAddress = addr.FormattedAddress;
        }

        /// <summary>
        /// Only the work and home URIs are recognised; any other rel, including null, becomes
        /// Other. Round trips therefore keep only the work, home and other URIs, and any other rel
        /// comes back from GetRelByType as the other URI.
        /// </summary>
        public static AddressType GetTypeByRel(string rel)
        {
            switch (rel)
            {
                case "http://schemas.google.com/g/2005#work":
                    return AddressType.Work;
                case "http://schemas.google.com/g/2005#home":                    
                    return AddressType.Home;
                default:
                    return AddressType.Other;
            }
        }

        public static string GetRelByType(AddressType addrType)
        {
            switch (addrType)
            {
                case AddressType.Work:
                    return "http://schemas.google.com/g/2005#work";
                case AddressType.Home:
                    return "http://schemas.google.com/g/2005#home";
            }
            return "http://schemas.google.com/g/2005#other";
        }

        public static void SetLnPostAddr(Domino.NotesDocument lnDoc, AddressType addrType, Address addr, List<string> flds)
        {
        }
        
        /// <summary>
        /// A new dictionary is built on every read, so a caller may change the result without
        /// affecting other callers. Each array follows the constructor's order: country, postcode,
        /// region, city, street. For example, LotusFields[AddressType.Work][2] is "OfficeState",
        /// the item that holds the Region of a work address.
        /// </summary>
        internal static Dictionary<AddressType, string []> LotusFields
        {
            get 
            {
                Dictionary<AddressType, string []> ret = new Dictionary<AddressType,string[]>();
                ret.Add(AddressType.Work, new string[] {"OfficeCountry", "OfficeZip", "OfficeState", "OfficeCity", "OfficeStreetAddress"});
                ret.Add(AddressType.Home, new string[] { "Country", "Zip", "State", "City", "StreetAddress" });
                ret.Add(AddressType.Other, new string[] { "OtherCountry", "OtherZip", "OtherState", "OtherCity", "OtherStreetAddress" });
                return ret;
            }
        }

    }
}
