/*
 * Maps phone kinds between Google rel URIs and the Types enum, and chooses the Notes field name
 * for each phone of a contact, numbering repeated uses of the same field.
 */
using System.Collections.Generic;

namespace ValbeRix.Contacs
{
    static class PhoneTypes
    {
        public enum Types { Home, Work, Cell, HomeFax, WorkFax, Pager, Assistant, Other }
        public const string Delim = "~|~";                

        /// <summary>
        /// Seven URIs map to their own type. Any other rel, null included, becomes Other.
        /// </summary>
        public static Types GetTypeByRel(string rel)
        {
            switch (rel)
            {
                case "http://schemas.google.com/g/2005#work":
                    return Types.Work;
                case "http://schemas.google.com/g/2005#home":                    
                    return Types.Home;
                case "http://schemas.google.com/g/2005#mobile":                    
                    return Types.Cell;
                case "http://schemas.google.com/g/2005#work_fax":
                    return Types.WorkFax;
                case "http://schemas.google.com/g/2005#pager":
                    return Types.Pager;
                case "http://schemas.google.com/g/2005#home_fax":
                    return Types.HomeFax;
                case "http://schemas.google.com/g/2005#assistant":
                    return Types.Assistant;
                default:
                    return Types.Other;
            }
        }

        /// <summary>
        /// Each type except Other maps back to the URI that GetTypeByRel reads, so these seven
        /// round-trip. Other, or any value outside the enum, gives the other URI.
        /// </summary>
        public static string GetRelByType(PhoneTypes.Types phoneType)
        {
            switch (phoneType)
            {
                case Types.Work:
                    return "http://schemas.google.com/g/2005#work";
                case Types.Home:
                    return "http://schemas.google.com/g/2005#home";
                case Types.Cell:
                    return "http://schemas.google.com/g/2005#mobile";
                case Types.WorkFax:
                    return "http://schemas.google.com/g/2005#work_fax";
                case Types.Pager:
                    return "http://schemas.google.com/g/2005#pager";
                case Types.HomeFax:
                    return "http://schemas.google.com/g/2005#home_fax";
                case Types.Assistant:
                    return "http://schemas.google.com/g/2005#assistant";
            }
            return "http://schemas.google.com/g/2005#other";
        }

        /// <summary>
        /// Uses the same rule as the e-mail version. With no field for the type, the phone keeps
        /// its previous field from prevPhones, or gets "Other", and typesCnt is not touched. With a
        /// field such as "Office", successive calls return "Office", "Office 2", "Office 3": the
        /// first call stores 2, and each later call returns the stored number and then increments
        /// it. The caller must pass one typesCnt dictionary through all phones of a contact.
        /// </summary>
        internal static string GetLnFieldName(Types phoneType, string phoneVal, Dictionary<string, string> prevPhones, Dictionary<Types, string> allPhoneTypes, 
            ref Dictionary<string, int> typesCnt)
        {
            string ret = "Other";
            string curPhoneType = allPhoneTypes.ContainsKey(phoneType) ? allPhoneTypes[phoneType] : null;
            if (string.IsNullOrEmpty(curPhoneType)) // try to find in prev phones
            {
                if (prevPhones.ContainsKey(phoneVal))
                    ret = prevPhones[phoneVal];
            }
            else
            {
                int cnt = 0;
                if (typesCnt.ContainsKey(curPhoneType))
                    cnt = typesCnt[curPhoneType]++;
                else
                    typesCnt[curPhoneType] = 2;
                ret = curPhoneType + (cnt > 0 ? (" " + cnt) : string.Empty);
            }
            return ret;
        }
    }
}
