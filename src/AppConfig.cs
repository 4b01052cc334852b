/*
 * Signs in and out against the sign-in server named by the ServerUrl setting in App.config, and
 * keeps who is signed in. Requests and replies are JSON.
 */
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DorsaZa
{
    public class LoginResult
    {
        public bool Ok { get; set; }
        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public int RemainingCount { get; set; }
    }

    public static class AppConfig
    {
        private static string serverUrl = ConfigurationManager.AppSettings["ServerUrl"];
        private static readonly HttpClient http = new HttpClient();

        public static string CurrentUserId { get; private set; }
        public static string CustomerName { get; private set; }

        public static async Task<LoginResult> LoginAsync(string phone, string password)
        {
            JObject reply;
            try
            {
                reply = await PostAsync("login", new { phone, password, mac = MacAddress() });
            }
            catch (HttpRequestException)
            {
                return new LoginResult { Ok = false, ErrorCode = "NETWORK_ERROR" };
            }
            LoginResult result = reply.ToObject<LoginResult>();
            if (result.Ok)
            {
                CurrentUserId = (string)reply["userId"];
                CustomerName = (string)reply["customerName"];
            }
            return result;
        }

        public static async Task LogoutAsync()
        {
            string userId = CurrentUserId;
            CurrentUserId = null;
            CustomerName = null;
            await PostAsync("logout", new { userId });
        }

        private static async Task<JObject> PostAsync(string path, object body)
        {
            StringContent content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using (HttpResponseMessage response = await http.PostAsync(serverUrl + path, content))
                return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        // The server allows sign-in only from registered computers, told apart by this address.
        private static string MacAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .FirstOrDefault() ?? "";
        }
    }
}
