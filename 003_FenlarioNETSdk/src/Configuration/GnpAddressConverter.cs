/*
 * Reads a JSON string into an Address in one of three ways. A null or empty string yields
 * Address.Pc. A "0x" prefix means a hex id looked up through Address.Get. Anything else is matched
 * by name against Address.GetAll. Only reading is supported, and Write always throws.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Fenlario.NET.Sdk.GnProtocol;

namespace Fenlario.NET.Sdk.Configuration
{
    /// <summary>
    /// Converts a GNP Address string from a config file to an Address object. A Gnp Address is represented as a
    /// hex encoded string
    /// </summary>
    internal class GnpAddressConverter : JsonConverter<Address>
    {
        public override Address Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options
        )
        {
            // GetString throws for non-string tokens, such as a bare number, and returns null for
            // a JSON null.
            var input = reader.GetString();
            if (string.IsNullOrEmpty(input))
            {
                return Address.Pc;
            }

            // The prefix check is case-sensitive, so "0X1A" falls through to the name lookup.
            if (input.StartsWith("0x"))
            {
                return ParseHex(input.Substring(2));
            }

            // When no name matches, FirstOrDefault returns the default for Address.
            return Address.GetAll()
               .FirstOrDefault(address => IsMatch(address, input));
        }

        private bool IsMatch(Address address, string name)
        {
            // A name matches either exactly, ignoring case, or with underscores removed. For
            // example, an address named "A_B" matches both "a_b" and "ab".
            return string.Equals(address.Name, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(
                    address.Name.Replace("_", ""),
                    name,
                    StringComparison.OrdinalIgnoreCase
                );
        }

        private static Address ParseHex(string input)
        {
            // For example, "1A" parses to 26. Non-hex text, or an empty string from a bare "0x",
            // throws FormatException, which ReadConfiguration catches.
            var id = int.Parse(
                input,
                System.Globalization.NumberStyles.HexNumber,
                System.Globalization.CultureInfo.InvariantCulture
            );

            return Address.Get(id);
        }

        public override void Write(
            Utf8JsonWriter writer,
            Address value,
            JsonSerializerOptions options
        )
        {
            // Writing configuration back to JSON is not supported by this converter.
            throw new NotSupportedException();
        }
    }
}
