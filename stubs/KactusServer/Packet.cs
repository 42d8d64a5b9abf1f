// Part of the stand-in for the Kactus application server: writes and reads rows as
// XML data packets in MIDAS's XML form.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
namespace KactusServer
{
    public static class Packet
    {
        public static string Write(IDataReader reader, int max, out int count)
        {
            var fields = new XElement("FIELDS");
            for (int i = 0; i < reader.FieldCount; i++)
            {
                Type type = reader.GetFieldType(i);
                // Integers become i8 and doubles r8; all else, dates included, becomes string
                // without WIDTH, whereas MIDAS has date types and gives string fields a WIDTH.
                string fieldtype = type == typeof(long) || type == typeof(int) ? "i8" : type == typeof(double) ? "r8" : "string";
                fields.Add(new XElement("FIELD", new XAttribute("attrname", reader.GetName(i)), new XAttribute("fieldtype", fieldtype)));
            }
            var rows = new XElement("ROWDATA");
            for (count = 0; count != max && reader.Read(); count++)
            {
                var row = new XElement("ROW");
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (!reader.IsDBNull(i))
                    {
                        row.Add(new XAttribute(XmlConvert.EncodeLocalName(reader.GetName(i)), Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture)));
                    }
                }
                rows.Add(row);
            }
            return new XElement("DATAPACKET", new XAttribute("Version", "2.0"), new XElement("METADATA", fields), rows).ToString(SaveOptions.DisableFormatting);
        }

        public static IEnumerable<XAttribute[]> Read(object packet)
        {
            return XElement.Parse((string)packet).Descendants("ROW").Select(row => row.Attributes().ToArray());
        }
    }
}
