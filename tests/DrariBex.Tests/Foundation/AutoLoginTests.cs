/*
 * Covers MessageParse's JSON round trip, which gives null rather than an exception for malformed
 * JSON, and CryptUtil's hex 3DES round trip and its rejection of damaged input.
 */
using System;
using AutoLoginDemo.Core;
using Xunit;

namespace DrariBex.Tests.Foundation
{
    public class AutoLoginTests
    {
        [Fact]
        public void MessageParse_TurnsMessageIntoJsonAndBack()
        {
            string json = MessageParse.MessageToJson(new SendMessageClass { OpenID = "open-42" });

            Assert.Contains("open-42", json);
            Assert.Equal("open-42", MessageParse.JsonToMessage(json).OpenID);
            Assert.Null(MessageParse.JsonToMessage("{not json"));
        }

        [Fact]
        public void CryptUtil_RoundTripsAndRejectsDamagedInput()
        {
            string hex = CryptUtil.ThreeDesEncryptHEX("张三|pass word");

            Assert.Matches("^[0-9a-f]+$", hex);
            Assert.Equal("张三|pass word", CryptUtil.ThreeDesDecryptHEX(hex));
            // Odd-length hex throws exactly Exception; a ciphertext cut short by one byte throws
            // an exception of any type.
            Assert.Throws<Exception>(() => CryptUtil.ThreeDesDecryptHEX("a"));
            Assert.ThrowsAny<Exception>(() => CryptUtil.ThreeDesDecryptHEX(hex.Substring(0, hex.Length - 2)));
        }
    }
}
