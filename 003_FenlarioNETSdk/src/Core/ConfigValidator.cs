/*
 * Checks a Config's partner key, app id and app name and reports problems through the logger
 * instead of failing start-up. Each check throws on the first problem it finds. Validate logs
 * missing values (NullReferenceException) and FenlarioExceptions of type InitError as warnings; it
 * logs and rethrows other FenlarioException types. All three checks share one try block, so the
 * first failure stops the rest: a missing partner key means the app id and name are never checked.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Fenlario.NET.Sdk.Core.Types;
using Fenlario.NET.Sdk.ToolsAndHelpers;

#nullable enable

namespace Fenlario.NET.Sdk.Core
{
    internal class ConfigValidator
    {
        private readonly ILogger logger;
        public ConfigValidator(ILogger logger)
        {
            this.logger = logger;
        }

        public void Validate(Config? config)
        {
            try
            {
                if(config == null)
                {
                    // A null config only produces a warning with the long guidance text, and no
                    // check runs.
                    logger.Write($"{GenerateWarning("No SDK configuration provided.", true)}",LogLevel.Warning,StackLayer.NetLib);
                    return;
                }
                ValidatePartnerKey(config.PartnerKey);
                ValidateAppId(config.AppId);
                ValidateAppName(config.AppName);
            }
            catch (NullReferenceException e)
            {
                logger.Write(e.Message, LogLevel.Warning, StackLayer.NetLib);
            }
            catch (FenlarioException e)
            {
                if (e.Type == ErrorType.InitError) logger.Write(e.Message, LogLevel.Warning, StackLayer.NetLib);
                else
                {
                    logger.WriteException(e, StackLayer.NetLib);
                    throw;
                }
            }
        }

        public void ValidatePartnerKey(string? partnerKey)
        {
            if (string.IsNullOrEmpty(partnerKey))
                throw new NullReferenceException(GenerateWarning("No PartnerKey provided.", true));

            if (!ValidateCrc(partnerKey!))
                throw new InitException(GenerateWarning("Invalid PartnerKey.", true));
        }

        /// <summary>
        /// Expects keys of the form checksum-payload. The text before the first dash is the
        /// checksum, and everything after it is rejoined with dashes as the payload; for example,
        /// "1a2b-abc-def" gives checksum "1a2b" and payload "abc-def". The payload's ASCII bytes go
        /// through CRC-16-CCITT, and the result, written as four uppercase hex digits, must match
        /// the checksum, ignoring case.
        /// </summary>
        private static bool ValidateCrc(string key)
        {
            var splitString = key.Split('-');
            string checksum = splitString[0];
            string partnerKey = string.Join("-", splitString.Skip(1));
            var crc = new Crc16Ccitt(InitialCrcValue.NonZero1);

            string calculatedCrc = crc.ComputeChecksum(Encoding.ASCII.GetBytes(partnerKey)).ToString("X4").PadLeft(4, '0');

            return string.Equals(checksum, calculatedCrc, StringComparison.InvariantCultureIgnoreCase);
        }

        public void ValidateAppId(string? appId)
        {
            if (string.IsNullOrEmpty(appId))
                throw new NullReferenceException(GenerateWarning("No AppId provided.", true));

            // Accepted ids are 3 to 100 letters, digits, dashes or underscores; for example,
            // "my_app-1" passes, "ab" fails on length and "my app" fails on the space.
            if (appId!.Length < 3)
                throw new InitException(GenerateWarning("AppId should be minimum 3 characters."));

            if (appId.Length > 100)
                throw new InitException(GenerateWarning("AppId should be no longer than 100 characters."));

            //Only allow URL-Safe characters
            var re = new Regex(@"^[A-Za-z0-9\-_]+$");

            if (!re.IsMatch(appId))
                throw new InitException(GenerateWarning("AppId is invalid. Should consist of letters, numbers, underscores or dashes."));
        }

        public void ValidateAppName(string? appName)
        {
            if (string.IsNullOrEmpty(appName))
                throw new NullReferenceException(GenerateWarning("No AppName provided. Will fallback to using AppId as name."));

            if (appName!.Length > 100)
                throw new InitException(GenerateWarning("AppName should be no longer than 100 characters."));

            //Only allow ASCII-Printable Characters
            var charsetRe = new Regex(@"^[\x20-\x7F]*$");
            // This broad ASCII check runs first, so non-ASCII names get their own message before
            // the stricter pattern below.
            if(!charsetRe.IsMatch(appName))
                throw new InitException(GenerateWarning("AppName can only contain ASCII characters"));

            //AppName should contain only alphanumerics, spaces , ampersands and dashes. Begin with alphanumeric
            var re = new Regex(@"^[A-Za-z0-9]+[A-Za-z0-9 &-]*$");
            // Must start with a letter or digit, followed by letters, digits, spaces, ampersands
            // or dashes; for example, "My App & Co" passes and "-App" fails.
            if (!re.IsMatch(appName))
                throw new InitException(GenerateWarning("AppName is invalid. Name should consist of letters, numbers, spaces, ampersands and dashes. Name should not begin with spaces, ampersands or dashes."));
        }

        /// <summary>
        /// Appends the long guidance text only when asked; callers ask for it on a missing config,
        /// a missing or invalid partner key and a missing AppId.
        /// </summary>
        private static string GenerateWarning(string message, bool showLongMessage = false)
        {
            const string longMessage = @"
                Add keys to the config object on initialization.
                E.g. var config = new Config(
                    partnerKey: 'my-partner-key-from-developer-zone',
                    appId: 'my-self-chosen-app-id',
                    appName: 'My App Name'
                );

                Please obtain a valid partner key from https://developer-portal.example.
                The key will ensure interoperability with other Fenlario apps and services, and mitigate
                some co-existence issues with other softphone applications.

                The package will continue to work without the keys, but we do not recommend production release
                without it. Read more on the Developer Zone.
            ";

            if (showLongMessage)
                message = $"{message}\n{longMessage}";

            return message;
        }
    }
}
