// Stand-in for the tax card (金税盘) SDK: only the members that ReadAreaCode.Single calls. It answers
// from the card described in DEVICE_FILE (the first description file with a jspbh line; the format is
// that of stubs/native/device.h): nsrsbh, jspbh, nsrlx, swjgdm, swjgmc, stock and the inv= lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Aisino
{
    public class JSPSdk
    {
        /// <summary>
        /// The "key=value" lines of the card's description; null when no card is attached.
        /// </summary>
        private List<KeyValuePair<string, string>> card;

        private string nsrsbh;

        public string Nsrlx { get; private set; }

        public string Swjgdm { get; private set; }

        public string Swjgmc { get; private set; }

        public JSPSdk()
        {
            foreach (string file in (Environment.GetEnvironmentVariable("DEVICE_FILE") ?? "").Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!File.Exists(file))
                    continue;
                var lines = File.ReadAllLines(file).Where(l => !l.StartsWith("#") && l.Contains("="))
                    .Select(l => new KeyValuePair<string, string>(l.Substring(0, l.IndexOf('=')), l.Substring(l.IndexOf('=') + 1))).ToList();
                if (lines.Any(l => l.Key == "jspbh"))
                {
                    card = lines;
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the card; true only when a card holding this tax number is attached.
        /// </summary>
        public bool TaxCardOpen(string nsrsbh)
        {
            if (card == null || Get("nsrsbh") != nsrsbh)
                return false;
            this.nsrsbh = nsrsbh;
            Nsrlx = Get("nsrlx");
            Swjgdm = Get("swjgdm");
            Swjgmc = Get("swjgmc");
            return true;
        }

        public string getJspBh()
        {
            return Get("jspbh");
        }

        /// <summary>
        /// The card's invoices of this tax number whose kprq lies between the two days, in the
        /// response XML that Common.Extract parses; a stock line is passed on as result/stock.
        /// </summary>
        public string getJspFpxx(DateTime begin, DateTime end)
        {
            StringBuilder xml = new StringBuilder("<response><result><code>0</code><message>读取成功</message>");
            if (Get("stock") != null)
                xml.Append("<stock>" + Get("stock") + "</stock>");
            xml.Append("</result><data>");
            foreach (string inv in card.Where(l => l.Key == "inv").Select(l => l.Value))
            {
                string day = new string(Text(inv, "kprq").Where(char.IsDigit).Take(8).ToArray());
                if (Text(inv, "xfsh") == nsrsbh && string.CompareOrdinal(day, begin.ToString("yyyyMMdd")) >= 0 && string.CompareOrdinal(day, end.ToString("yyyyMMdd")) <= 0)
                    xml.Append(inv);
            }
            return xml.Append("</data></response>").ToString();
        }

        private string Get(string key)
        {
            return card.FirstOrDefault(l => l.Key == key).Value;
        }

        /// <summary>
        /// The text of the first &lt;tag&gt; element of an invoice line ("" when missing).
        /// </summary>
        private static string Text(string xml, string tag)
        {
            int start = xml.IndexOf("<" + tag + ">");
            if (start < 0)
                return "";
            start += tag.Length + 2;
            int end = xml.IndexOf('<', start);
            return end < 0 ? "" : xml.Substring(start, end - start);
        }
    }
}
