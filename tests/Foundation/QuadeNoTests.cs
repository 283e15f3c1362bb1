/*
 * Parses login callback URLs with UserData.FromSchemaUrl: query arguments map to the user's
 * fields, with percent-encoded UTF-8 decoded, and a URL missing its sign or carrying a non-numeric
 * timestamp is refused.
 */
using System;
using MimeNo.QuadeNo;
using Xunit;

namespace Tests.Foundation
{
    public class QuadeNoTests
    {
        [Fact]
        public void FromSchemaUrl_ReadsTheCallbackArguments()
        {
            var data = UserData.FromSchemaUrl("mimeno://login?userid=u42&hashsjhm=ab12&timestamp=1700000000&sign=s1&xm=%E5%BC%A0%E4%B8%89&dwmc=School");
            Assert.Equal("u42", data.UserId);
            Assert.Equal("ab12", data.CellPhoneNumberHash);
            Assert.Equal("张三", data.UserName);
            Assert.Equal("School", data.CompanyName);
        }

        [Fact]
        public void FromSchemaUrl_RefusesAUrlWithoutSignOrWithABadTimestamp()
        {
            var e = Assert.Throws<ArgumentNullException>(() => UserData.FromSchemaUrl("x://a?userid=u&hashsjhm=h&timestamp=1&xm=a&dwmc=b"));
            Assert.Equal("sign", e.ParamName);
            // Assert.Throws wants the exact type, so this expects a plain ArgumentException and
            // not the ArgumentNullException above.
            Assert.Throws<ArgumentException>(() => UserData.FromSchemaUrl("x://a?userid=u&hashsjhm=h&timestamp=abc&sign=s&xm=a&dwmc=b"));
        }
    }
}
