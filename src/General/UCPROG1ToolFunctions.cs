/*
 * Converts between text with at most two fractional digits and float values, and splits text at a
 * separator. ToUCPROG1Float uses NextString to separate the integer and fraction parts, and
 * FloatToUCPROG1String produces the matching text form with truncated hundredths.
 */
using System;

namespace SELBERO.DTM.General
{
    public class UCPROG1ToolFunctions
    {
        public static float ToUCPROG1Float(string data)
        {
            // Parses "[-]int[.frac]" with the fraction cut or padded to two digits: "-3.5" gives
            // -3.5 and "3.456" gives 3.45; empty text or any exception during parsing yields 0.
            float toret = 0.0f;
            int intpart = 0;
            int decpart = 0;
            bool negflag = false;
            data = data.Trim();
            if (data != "")
            {
                try
                {
                    if (data.Substring(0, 1) == "-")
                    {
                        data = data.Substring(1);
                        negflag = true;
                    }
                    intpart = ToolFunctions.ToInt(UCPROG1ToolFunctions.NextString(ref data, @"."));
                    if (data != "")
                    {
                        if (data.Length > 1)
                        {
                            data = data.Substring(0, 2);
                        }
                        else
                        {
                            // A single fraction digit counts as tenths, so "5" becomes "50".
                            data = data + "0";
                        }
                        decpart = ToolFunctions.ToInt(data);
                    }
                    toret = intpart + decpart / 100.0f;
                    if (negflag)
                    {
                        toret = -toret;
                    }
                }
                catch
                {
                    toret = 0.0f;
                }
            }
            return toret;
        }

        /// <summary>
        /// Formats with up to two truncated decimals and drops a zero fraction: 3.456 gives "3.45",
        /// 3.0 gives "3", -1.5 gives "-1.50".
        /// </summary>
        internal static string FloatToUCPROG1String(float data)
        {
            string toret = "";
            int intpart = 0;
            int decpart = 0;
            // The sign is captured before Abs, so -0.001 truncates to 0 with no fraction and
            // yields "-0".
            bool negflag = data < 0;
            try
            {
                data = Math.Abs(data);
                intpart = (int)data;
                // The subtraction goes through decimal, and the result is truncated rather than
                // rounded to hundredths.
                decpart = (int)(((decimal)data - intpart) * 100);
                toret = decpart.ToString("00").Trim();
                if (toret.Length > 1)
                {
                    toret = toret.Substring(0, 2);
                }
                if (ToolFunctions.ToInt(toret) == 0)
                {
                    toret = "";
                }
                else
                {
                    toret = "." + toret;
                }
                toret = (negflag ? "-" : "") + intpart.ToString() + toret;
            }
            catch
            {
                toret = "";
            }
            return toret;
        }

        /// <summary>
        /// Returns the trimmed text before the first sign and leaves the trimmed rest in txt: "12 .
        /// 34" with "." returns "12" and leaves "34"; with no sign found, the whole text is
        /// returned and txt becomes "".
        /// </summary>
        public static string NextString(ref string txt, string sign)
        {
            int index;
            string tmp = "";
            index = txt.IndexOf(sign);
            if (index >= 0)
            {
                tmp = txt.Substring(0, index);
                txt = txt.Substring(index + sign.Length);
            }
            else
            {
                tmp = txt;
                txt = "";
            }
            txt = txt.Trim();
            return tmp.Trim();
        }
    }
}
