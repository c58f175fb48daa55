using System.Net;
using Xunit;

namespace DotNetKorAPClient.Tests
{
    [Collection("Auth")]
    public class AuthTests
    {
        private readonly StandInFixture _standIn;

        public AuthTests(StandInFixture standIn) => _standIn = standIn;

        [Fact]
        public void Create_WithBearerToken_StripsPrefixAndDisposeSignsOut()
        {
            var auth = Auth.Create("Bearer abc123");

            Assert.True(auth.IsSignedIn());
            Assert.Equal("abc123", auth.BearerToken);

            auth.Dispose();

            Assert.False(auth.IsSignedIn());
        }

        [Fact]
        public void SignIn_ThroughOwid_FalseUntilThePersonSignedIn()
        {
            var auth = Auth.Create(out var url);

            Assert.False(auth.SignIn());
            Assert.False(auth.IsSignedIn());

            new WebClient().DownloadString(url);

            // The first SignIn had to fail without throwing; the same Auth succeeds once the state
            // is signed in.
            Assert.True(auth.SignIn());
            Assert.True(auth.IsSignedIn());
        }

        [Fact]
        public void UserInfo_GivesTheSignedInUserName()
        {
            Assert.Equal("tester", UserInfo.Create(_standIn.SignIn("tester")).UserName);
        }
    }
}
