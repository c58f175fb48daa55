/*
 * Fetches the signed-in user's name from the user info endpoint once, at creation, and keeps it
 * for UserName.
 */
using Newtonsoft.Json;

namespace DotNetKorAPClient
{
    public class UserInfo
    {
        private string _userName;

        private UserInfo() { }

        public static UserInfo Create(Auth auth)
        {
            return new UserInfo()
            {
                _userName = JsonConvert.DeserializeObject<UserInfoResponse>(auth.NewRequest("/user/info", RestSharp.Method.Get).Content).UserName
            };
        }

        public string UserName => _userName;

        private class UserInfoResponse
        {
            [JsonProperty("username")]
            public string UserName { get; set; }
        }
    }
}
