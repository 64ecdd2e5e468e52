using System.Text;

namespace ValbeRix.MD5Tmp
{
    /// <summary>
    /// MD5 finger print of a text (UTF-8) or of bytes.
    /// </summary>
    public class MD5
    {
        private byte[] _value = new byte[0];

        public string Value
        {
            set { _value = Encoding.UTF8.GetBytes(value ?? ""); }
        }

        public byte[] ValueAsByte
        {
            set { _value = value ?? new byte[0]; }
        }

        public byte[] FingerPrintAsByte
        {
            get
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    return md5.ComputeHash(_value);
            }
        }

        /// <summary>
        /// The finger print as hexadecimal digits, upper or lower case.
        /// </summary>
        public string FingerPrint(bool upperCase)
        {
            var sb = new StringBuilder();
            foreach (var b in FingerPrintAsByte)
                sb.Append(b.ToString(upperCase ? "X2" : "x2"));
            return sb.ToString();
        }
    }
}
