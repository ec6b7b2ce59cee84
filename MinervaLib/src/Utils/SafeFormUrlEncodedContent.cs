/*
 * Builds an application/x-www-form-urlencoded request body from name/value pairs. The constructor
 * runs GetContentByteArray before the base class stores the bytes. GetContentByteArray URL-encodes
 * each pair and joins them with '=' and '&'. A null encoding means UTF-8, both for the
 * percent-encoding and for the final bytes.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System;
using System.Web;

namespace MinervaLib.Utils
{
    public class SafeFormUrlEncodedContent : ByteArrayContent
    {
        public SafeFormUrlEncodedContent(IEnumerable<KeyValuePair<string, string>> nameValueCollection, Encoding encoding)
            : base(GetContentByteArray(nameValueCollection, encoding))
        {
            // The content type carries no charset parameter.
            Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
        }

        private static byte[] GetContentByteArray(
           IEnumerable<KeyValuePair<string, string>> nameValueCollection, Encoding encoding = null)
        {
            if (nameValueCollection == null)
                throw new ArgumentNullException("nameValueCollection");

            var builder = new StringBuilder();
            foreach (var pair in nameValueCollection)
            {
                // '&' goes only between pairs, e.g. ("a", "1 2") and ("b", "") give "a=1+2&b=".
                if (builder.Length > 0)
                    builder.Append('&');
                builder.Append(Encode(pair.Key, encoding));
                builder.Append('=');
                builder.Append(Encode(pair.Value, encoding));
            }

            if (encoding == null)
                encoding = Encoding.UTF8;

            return encoding.GetBytes(builder.ToString());
        }

        private static string Encode(string data, Encoding encoding)
        {
            // A null or empty value still yields its "key=" entry.
            if (String.IsNullOrEmpty(data)) {
                return String.Empty;
            }
            if (encoding == null) {
                encoding = Encoding.UTF8;
            }
            // Spaces end up as '+', as the form encoding expects.
            return HttpUtility.UrlEncode(data, encoding).Replace("%20", "+");
        }
    }
}
