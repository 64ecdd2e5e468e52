/*
 * Exception that carries a message, an optional data string and a help link. Each shorter
 * constructor chains to the four-argument one and passes null for the data or inner exception it
 * leaves out.
 */
using System;

namespace IxleVio
{
    public class AldemexException : Exception
    {
        private string _data;
        public AldemexException(string msg, string helpUrl, Exception innerException)
            : this(msg, null, helpUrl, innerException)
        { }

        public AldemexException(string msg, string helpUrl)
            : this(msg, null, helpUrl, null)
        { }

        public AldemexException(string msg, string data, string helpUrl )
            : this(msg, data, helpUrl, null)
        {
          
        }

        public AldemexException(string msg, string data, string helpUrl, Exception innerException) :
            base(msg, innerException)
        {
            _data = data;
            // The help address is stored in the standard HelpLink property.
            HelpLink = helpUrl;
        }
    }
}
