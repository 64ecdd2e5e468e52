/*
 * Maps e-mail kinds between Google rel URIs and the Types enum, and chooses the Notes field name
 * under which each e-mail of a contact is stored, numbering repeated uses of the same field.
 */
using System.Collections.Generic;

namespace ValbeRix.Contacs
{
    static class EmailTypes
    {
        public enum Types { Work, Home, Other }

        public const string Delim = "~|~";

        /// <summary>
        /// Any rel other than work or home, null included, becomes Other, and GetRelByType turns
        /// Other back into the other URI.
        /// </summary>
        public static Types GetTypeByRel(string emailRel)
        {
            switch (emailRel)
            {
                case "http://schemas.google.com/g/2005#work":
                    return Types.Work;                    
                case "http://schemas.google.com/g/2005#home":
                    return Types.Home;
                default:
                    return Types.Other;
            }
        }

        public static string GetRelByType(Types mailType)
        {
            switch(mailType)
            {
                case Types.Work:
                    return "http://schemas.google.com/g/2005#work";
                case Types.Home:
                    return "http://schemas.google.com/g/2005#home";
            }
            return "http://schemas.google.com/g/2005#other";
        }

        /// <summary>
        /// When allEmailTypes has no field for this type, the address keeps the field it had before
        /// (prevEmails), or gets "Other". Otherwise typesCnt numbers repeats, and the caller must
        /// pass the same dictionary on every call for one contact. For example, if Work maps to
        /// "Mail", the first call returns "Mail" and sets the count to 2. The second returns "Mail
        /// 2" and leaves 3, and the third returns "Mail 3".
        /// </summary>
        public static string GetLnFieldName(Types emailType, string emailVal, Dictionary<string, string> prevEmails, Dictionary<Types, string> allEmailTypes, ref Dictionary<string, int> typesCnt)
        {
            string ret = "Other";
            string curEmailType = allEmailTypes.ContainsKey(emailType) ? allEmailTypes[emailType] : null;
            if (string.IsNullOrEmpty(curEmailType)) // try to find in prev emails
            {
                if (prevEmails.ContainsKey(emailVal))
                    ret = prevEmails[emailVal];
            }
            else
            {
                int cnt = 0;
                if (typesCnt.ContainsKey(curEmailType))
                    cnt = typesCnt[curEmailType]++;
                else
                    typesCnt[curEmailType] = 2;
                ret = curEmailType + (cnt > 0 ? (" " + cnt) : string.Empty);
            }
            return ret;
        }
    }
}
