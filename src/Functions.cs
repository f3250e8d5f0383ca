namespace ExtendedWorkFlow
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Web;
    using umbraco.NodeFactory;
    using umbraco.DataLayer;
    using umbraco;

    public class Functions
    {
        /// <summary>
        /// Splits a string into its key,value pairs based on the seperators "&" and "="
        /// </summary>
        /// <param name="Value">string - Value to split</param>
        /// <returns>ParameterCollection - Key,Value pait of arguements</returns>
        public static ParameterCollection GetParameters(string Value)
        {
            ParameterCollection _ParamCollection = new ParameterCollection();
            string[] _StringArray;

            // Input is split before URL-decoding, so %26 and %3D come through as literal "&" and
            // "=". For example "a=1&b" gives (a,"1") and (b,""). A value cut by a second "=" keeps
            // only its first part: "a=b=c" gives (a,"b").
            foreach (string _String in Value.Split("&".ToCharArray()))
            {
                _StringArray = _String.Split("=".ToCharArray());

                if(_StringArray.GetUpperBound(0) >= 1)
                    _ParamCollection.Add(new KeyValuePair<string, string>(HttpUtility.UrlDecode(_StringArray[0]), HttpUtility.UrlDecode(_StringArray[1])));
                else
                    _ParamCollection.Add(new KeyValuePair<string, string>(HttpUtility.UrlDecode(_StringArray[0]), string.Empty));
            }

            return _ParamCollection;
        }
        /// <summary>
        ///  When supplied a path this method attempts to GET the corresponding NODE for the path
        /// </summary>
        /// <param name="Path">string - Path</param>
        /// <returns>umbraco.NodeFactory.Node</returns>
        public static umbraco.NodeFactory.Node GetNodeFromPath(string Path)
        {
            // The first segment is ignored and replaced by the root. "/Home/News" becomes
            // /root[@id=-1]/node()[@nodeName="Home"]/node()[@nodeName="News"]. If nothing is
            // found, Node(-1) is returned.
            string[] _Paths = Path.Split("/".ToCharArray());
            string _XPathString = string.Empty;

            for (int i = 0; i < _Paths.Length; i++)
            {
                if (i == 0)
                    _XPathString = "/root[@id=-1]";
                else
                    _XPathString += "/node()[@nodeName=" + XPathLiteral(_Paths[i]) + "]";
            }

            System.Xml.XmlNode _XmlNode = umbraco.content.Instance.XmlContent.SelectSingleNode(_XPathString);
            if (_XmlNode != null)
            {
                string _Id = _XmlNode.Attributes["id"].Value;
                return new Node(Convert.ToInt32(_Id));
            }

            return new Node(-1);
        }
        /// <summary>
        /// Quotes the value with a quote character it does not contain. If both kinds appear,
        /// concat splits it at each double quote, e.g. a"b'c -&gt; concat("a", '"', "b'c").
        /// </summary>
        private static string XPathLiteral(string Value)
        {
            if (!Value.Contains("\""))
                return "\"" + Value + "\"";
            if (!Value.Contains("'"))
                return "'" + Value + "'";
            return "concat(\"" + Value.Replace("\"", "\", '\"', \"") + "\")";
        }
        /// <summary>
        /// Masks a string with a specified size, using the * for masking
        /// </summary>
        /// <param name="Value">string - Value to mask</param>
        /// <param name="Length">int - Number of displayed characters</param>
        /// <returns>string - Masked string</returns>
        public static string Mask(string Value, int Length)
        {
            // Keeps the last Length characters visible, e.g. Mask("12345678", 4) -> "****5678".
            // Shorter values are returned unmasked.
            if (Value.Length > Length)
            {
                return new string('*', Value.Length - Length) + Value.Substring(Value.Length - Length, Length);
            }

            return Value;
        }
        /// <summary>
        /// Validates an integer using the Luhn algorigthm
        /// </summary>
        /// <param name="number">string - Number to validate</param>
        /// <returns>bool - true if valid Luhn number, otherwise false</returns>
        public static bool Luhn(string number)
        {
            // deltas[d] adjusts a digit to its doubled-and-summed value: for d = 7, doubling gives
            // 14 -> 1+4 = 5, and 7 + (-2) = 5.
            int[] deltas = { 0, 1, 2, 3, 4, -4, -3, -2, -1, 0 };
            int result = 0;
            char[] digits = number.ToCharArray();
            for (int i = digits.Length - 1; i > -1; i--)
            {
                int digit = digits[i] - 48;
                result += digit;
                // i - Length is even for the second, fourth and later digits counted from the
                // right, which are the ones Luhn doubles. A non-digit character gives an index
                // outside deltas and throws.
                if ((i - digits.Length) % 2 == 0)
                    result += deltas[digit];
            }
            return result % 10 == 0;
        }
        /// <summary>
        /// Reduces the length of a string to the value specified. It will attempt ToStr(Value) first.
        /// </summary>
        /// <param name="Value">string - Value to be reduced</param>
        /// <param name="Length">int - Max number of characters in the returned string</param>
        /// <returns>string</returns>
        public static string Length(string Value, int Length)
        {
            string _Value = ToStr(Value);
            // Truncates, e.g. Length("abcdef", 3) -> "abc". Null becomes "".
            if (_Value.Length > Length)
                return _Value.Substring(0, Length);

            return _Value;
        }
        /// <summary>
        /// Attempts to interpret an object as a string
        /// </summary>
        /// <param name="Value">object - Value to interpret</param>
        /// <returns>string - Value as string, if it is null or DBNull an empty string is returned</returns>
        public static string ToStr(object Value)
        {
            try
            {
                if (!(Value is DBNull) && Value != null)
                {
                    return Convert.ToString(Value);
                }
            }
            catch
            {
            }

            return string.Empty;
        }
        /// <summary>
        /// Attempts to interpret an object as an integer
        /// </summary>
        /// <param name="Value">object - Value to interpret</param>
        /// <returns>int - Value as int, if it can be cast to something else 0 is returned</returns>
        public static int ToInt(object Value)
        {
            try
            {
                if (!(Value is DBNull) && Value != null)
                {
                    int _Value;
                    // Parses with the current culture, so "1.5" or "abc" return 0 rather than
                    // throwing.
                    if (int.TryParse(Value.ToString(), out _Value))
                    {
                        return _Value;
                    }
                }
            }
            catch
            {
            }

            return 0;
        }
        /// <summary>
        /// Extracts the Application Uri from HttpContext
        /// </summary>
        /// <returns>string</returns>
        public static string BaseUrl()
        {
            return HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
        }
        /// <summary>
        /// Extracts the Application Uri from supplied HttpContext
        /// </summary>
        /// <param name="Context">HttpContext</param>
        /// <returns>string</returns>
        public static string BaseUrl(HttpContext Context)
        {
            return Context.Request.Url.Scheme + "://" + Context.Request.Url.Authority + Context.Request.ApplicationPath.TrimEnd('/');
        }
        /// <summary>
        /// Retrieves the current url from the Request.Url without its QueryString
        /// </summary>
        /// <returns>string</returns>
        public static string CurrentUrl()
        {
            string[] _Urls = HttpContext.Current.Request.Url.ToString().Split("?".ToCharArray());
            return _Urls[0];
        }
        /// <summary>
        /// Attempts to interpret an object as an money value
        /// </summary>
        /// <param name="Value">object - Value to interpret</param>
        /// <returns>double - Value as double, if it can be cast to something else 0 is returned</returns>
        public static double ToMoney(object Value)
        {
            // Rounds by formatting to two decimals and parsing back, e.g. 1.236 -> "1.24" -> 1.24.
            // Both steps use the current culture.
            return ToDbl(ToDbl(Value).ToString("0.00"));
        }

        /// <summary>
        /// Attempts to interpret an object as a double
        /// </summary>
        /// <param name="Value">object - Value to interpret</param>
        /// <returns>double - Value as double, if it can be cast to something else 0 is returned</returns>
        public static double ToDbl(object Value)
        {
            try
            {
                if (!(Value is DBNull) && Value != null)
                {
                    double _Value;
                    if (double.TryParse(Value.ToString(), out _Value))
                    {
                        return _Value;
                    }
                }
            }
            catch
            {
            }

            return 0.0;
        }
        /// <summary>
        /// Attempts to interpret an object as a boolean
        /// </summary>
        /// <param name="Value">object - Value to interpret</param>
        /// <returns>bool - Value as bool, if it can be cast to something else false is returned</returns>
        public static bool ToBool(object Value)
        {
            try
            {
                if (!(Value is DBNull) && Value != null)
                {
                    if (Value is bool)
                    {
                        return (bool)Value;
                    }
                    else if (Value is string)
                    {
                        // "Yes" and "1" count as true, case-insensitively. Any other string falls
                        // through to bool.TryParse, which accepts "true" and "false".
                        if (string.Compare((string)Value, "Yes", true) == 0) return true;
                        if (string.Compare((string)Value, "1", true) == 0) return true;
                    }
                    else if (Value is int)
                    {
                        // A non-zero int is true. Zero falls through to TryParse("0"), which
                        // fails, so the result is false.
                        if (Math.Abs((int)Value) != 0) return true;
                    }
                    
                    bool _Value;
                    if (bool.TryParse(Value.ToString(), out _Value))
                    {
                        return _Value;
                    }
                }
            }
            catch
            {
            }

            return false;
        }
        /// <summary>
        /// Attempts to interpret an object as a date
        /// </summary>
        /// <param name="Value">object - Value to interpret</param>
        /// <returns>DateTime - Value as DateTime, if it can be cast to something else 01/01/2000 will be returned</returns>
        public static DateTime ToDate(object Value)
        {
            try
            {
                if (!(Value is DBNull) && Value != null)
                {
                    if (Value is DateTime)
                    {
                        return (DateTime)Value;
                    }
                    if(IsDate(ToStr(Value)))
                    {
                        return DateTime.Parse(ToStr(Value));
                    }
                }
            }
            catch
            {
            }

            // 2000-01-01 is the fallback for null, DBNull or unparsable input.
            return new DateTime(2000, 1, 1);
        }
        /// <summary>
        /// Attempts to interpret an object as a TimeSpan
        /// </summary>
        /// <param name="Value">object - Value to interpret</param>
        /// <returns>TimeSpan - Value as TimeSpan, if it can be cast to something else an empty TimeSpan will be returned</returns>
        public static TimeSpan ToTimeSpan(object Value)
        {
            try
            {
                if (!(Value is DBNull) && Value != null)
                {
                    if (Value is TimeSpan)
                    {
                        return (TimeSpan)Value;
                    }
                    // An unparsable string throws into the catch below and yields a zero TimeSpan.
                    return TimeSpan.Parse(ToStr(Value));
                }
            }
            catch
            {
            }

            return new TimeSpan();
        }
        /// <summary>
        /// Attempts to interpret an object as an MD5 formatted string
        /// </summary>
        /// <param name="Value">object - Value to generate a MD5 string for</param>
        /// <returns>string - Value as MD5 formatted string</returns>
        public static string ToMD5(object Value)
        {
            string _Value = ToStr(Value);
            
            //1. Generate MD5
            byte[] _MD5Bytes = null;
            MD5CryptoServiceProvider _MD5Hash = new MD5CryptoServiceProvider();
            byte[] _Bytes = Encoding.UTF8.GetBytes(_Value);
            _MD5Bytes = _MD5Hash.ComputeHash(_Bytes);
            // The hash bytes are written as lower-case hex, two digits a byte.
            return BitConverter.ToString(_MD5Bytes).Replace("-", "").ToLower();
        }
        /// <summary>
        /// Returns true if Value can be interpreted as a systemized date format so that it can be parsed to a DateTime object
        /// </summary>
        /// <param name="Value">string - Value to interpret</param>
        /// <returns>bool - True if the value can be intrepreted as DateTime, otherwise false</returns>
        public static bool IsDate(string Value)
        {
            DateTime obj;
            return (DateTime.TryParse(Value, out obj));
        }
        /// <summary>
        /// Retrieves an IPv4 address from the HttpContext (local or hosts IP)
        /// </summary>
        /// <returns>string - The IPv4 formatted Address as a string</returns>
        public static string GetIPv4Address()
        {
            try
            {
                // Resolves the request's host address and returns the first IPv4 entry, or "" when
                // there is none or the lookup fails.
                foreach (IPAddress _IPAddress in Dns.GetHostAddresses(HttpContext.Current.Request.UserHostAddress))
                {
                    if (_IPAddress.AddressFamily.ToString() == "InterNetwork")
                    {
                        return _IPAddress.ToString();
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }
        /// <summary>
        /// Retrieves an IPv4 address from the HttpContext (local or hosts IP)
        /// </summary>
        /// <param name="Context">HttpContext - Web Context</param>
        /// <returns>string - The IPv4 formatted Address as a string</returns>
        public static string GetIPv4Address(HttpContext Context)
        {
            try
            {
                foreach (IPAddress _IPAddress in Dns.GetHostAddresses(Context.Request.UserHostAddress))
                {
                    if (_IPAddress.AddressFamily.ToString() == "InterNetwork")
                    {
                        return _IPAddress.ToString();
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }
        /// <summary>
        /// Retrieves a setting from the webconfig - if it does not exist an Empty String will be returned.
        /// </summary>
        /// <param name="Key">string - Setting Key</param>
        /// <returns>string - Value For Key</returns>
        public static string GetSetting(string Key)
        {
            try
            {
                //Application Settings
                return ToStr(System.Configuration.ConfigurationManager.AppSettings[Key]);
            }
            catch
            {
            }

            return string.Empty;
        }
        /// <summary>
        /// Determins if a value is DbNull
        /// </summary>
        /// <param name="Value">object - Value to test</param>
        /// <returns>bool - true if value is DbNull</returns>
        public static bool IsDBNull(object Value)
        {
            if (!(Value is DBNull) && Value != null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Determins if a string is a valid guid
        /// </summary>
        /// <param name="Value">string - String to test</param>
        /// <returns>bool - True if string is a valid guid</returns>
        public static bool IsGuid(string Value)
        {
            // Only lengths of 32, 36, 38 or 40 characters are passed to the Guid constructor; any
            // other length is false without trying.
            if (Value.Length == 32 || Value.Length == 36 || Value.Length == 38 || Value.Length == 40)
            {
                try
                {
                    Guid _Id = new Guid(Value);
                    return true;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            else
                return false;
        }
        /// <summary>
        /// Formates Current Date into a display format string
        /// </summary>
        /// <param name="Value">DateTime - Value to format, will format todays date to time and yesterdays date to yesterday</param>
        /// <returns>string - Formated date</returns>
        public static string FormatDate(DateTime Value)
        {
            // Compares calendar dates only, so any time yesterday prints as "Yesterday HH:mm".
            // Older dates use the fixed dd/MM/yy format.
            if (Value.Date == DateTime.Now.Date)
            {
                return "Today " + Value.ToString("HH:mm");
            }
            else if(Value.Date == DateTime.Now.Date.AddDays(-1))
            {
                return "Yesterday " + Value.ToString("HH:mm");
            }
            else
            {
                return Value.ToString("dd/MM/yy HH:mm");
            }
        }
        /// <summary>
        /// Calculates the VAT in a number, will return an inclusive amount if boolean inclusive is true, otherwise the amount will be a percentage of the value
        /// </summary>
        /// <param name="Value">double - Monetary Value to Calculate</param>
        /// <param name="VATRate">double - VAT Calculation i.e. if 17.5% used 0.175 etc..</param>
        /// <param name="Inclusive">bool - Return a value inclusive of money already holding VAT</param>
        /// <returns>double - Calculated Value (Money Rounded)</returns>
        public static double CalculateVAT(double Value, double VATRate, bool Inclusive)
        {
            // Inclusive extracts the VAT already contained in a gross amount: 117.50 at 0.175 ->
            // 117.50 - 100.00 = 17.50. Exclusive returns the VAT to add: 100 * 0.175 = 17.50. An
            // inclusive rate of 0 holds no VAT.
            if (Inclusive && VATRate != 0)
                return ToMoney(Value - (Value / (1.0 + VATRate)));
            else if (Inclusive && VATRate == 0)
                return ToMoney(0);
            else
                return ToMoney(Value * VATRate);
        }
        /// <summary>
        /// Joins two values with decoration, e.g. ("a", "b", ", ", "") -&gt; "a, b". When either is
        /// empty, the other is returned without Prefix or Postfix.
        /// </summary>
        public static string AddToString(string Value, string Add, string Prefix, string Postfix)
        {
            if (Value.Length != 0 && Add.Length != 0)
                return Value + Prefix + Add + Postfix;
            else if (Add.Length != 0)
                return Add;
            else
                return Value;
        }
    }
}
