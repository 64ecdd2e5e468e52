// Stand-in for the GData contacts client (Google.GData.Extensions) and Google's contacts server:
// the gd: elements of a contact (gd:email, gd:phoneNumber, gd:structuredPostalAddress,
// gd:organization, gd:name, gd:im, gd:when, gd:extendedProperty). They are kept by the in-process
// server as the same gd: XML (Server/GDataXml.cs).
using System;

namespace Google.GData.Extensions
{
    /// <summary>gd:extendedProperty: a name/value pair kept by the client program.</summary>
    public class ExtendedProperty
    {
        public ExtendedProperty()
        {
        }

        public ExtendedProperty(string initValue)
        {
            Value = initValue;
        }

        public ExtendedProperty(string initValue, string initName)
        {
            Value = initValue;
            Name = initName;
        }

        /// <summary>
        /// gd:extendedProperty may carry an XML blob as its content instead of a value attribute;
        /// this stub keeps only the Name and Value strings, so such content has no place here.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>gd:email.</summary>
    public class EMail
    {
        public EMail()
        {
        }

        public EMail(string initValue)
        {
            Address = initValue;
        }

        public EMail(string initValue, string initRel)
        {
            Address = initValue;
            Rel = initRel;
        }

        public string Address { get; set; }
        public string Rel { get; set; }
        public string Label { get; set; }
        public bool Primary { get; set; }
    }

    /// <summary>gd:phoneNumber (the number is the element's text).</summary>
    public class PhoneNumber
    {
        public PhoneNumber()
        {
        }

        public PhoneNumber(string initValue)
        {
            Value = initValue;
        }

        /// <summary>
        /// gd:phoneNumber also defines a uri attribute (a tel: URI); this stub has no property for
        /// it, so only the text, Rel, Label and Primary are kept.
        /// </summary>
        public string Value { get; set; }
        public string Rel { get; set; }
        public string Label { get; set; }
        public bool Primary { get; set; }
    }

    /// <summary>gd:im.</summary>
    public class IMAddress
    {
        public IMAddress()
        {
        }

        public IMAddress(string initValue)
        {
            Address = initValue;
        }

        public string Address { get; set; }
        public string Protocol { get; set; }
        public string Rel { get; set; }
        public string Label { get; set; }
        public bool Primary { get; set; }
    }

    /// <summary>gd:structuredPostalAddress.</summary>
    public class StructuredPostalAddress
    {
        public string Rel { get; set; }
        public string Label { get; set; }
        public bool Primary { get; set; }
        public string Street { get; set; }
        public string Pobox { get; set; }
        public string Neighborhood { get; set; }
        public string City { get; set; }
        public string Region { get; set; }
        public string Postcode { get; set; }
        public string Country { get; set; }
        public string FormattedAddress { get; set; }
    }

    /// <summary>gd:organization (Location is its gd:where).</summary>
    public class Organization
    {
        public string Rel { get; set; }
        public string Label { get; set; }
        public bool Primary { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Department { get; set; }
        public string JobDescription { get; set; }
        public string Symbol { get; set; }
        public string Location { get; set; }
    }

    /// <summary>gd:name.</summary>
    public class Name
    {
        public string FullName { get; set; }
        public string GivenName { get; set; }
        public string AdditionalName { get; set; }
        public string FamilyName { get; set; }
        public string NamePrefix { get; set; }
        public string NameSuffix { get; set; }
    }

    /// <summary>gd:when: a time or, with AllDay, a date (EndTime MinValue = none).</summary>
    public class When
    {
        public When()
        {
        }

        public When(DateTime start, DateTime end, bool allDay)
        {
            StartTime = start;
            EndTime = end;
            AllDay = allDay;
        }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool AllDay { get; set; }
        public string ValueString { get; set; }
    }
}
