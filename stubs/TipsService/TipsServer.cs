// Stand-in for the tips web service that the plug-in's ClientApiMethods calls. It serves the same
// calls under the same paths on 127.0.0.1, keeps its administrators and their recipients in memory
// (first read from a seed file), and "sends" its SMS and mail codes by writing them to its console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

namespace TipsService
{
    public class Recipient
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("is_active")]
        public int IsActive { get; set; }

        [JsonProperty("fullname")]
        public string FullName { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("rating")]
        public string Rating { get; set; }

        [JsonProperty("pay_url")]
        public string PayUrl { get; set; }

        [JsonProperty("tips")]
        public string Tips { get; set; }
    }

    public class Admin
    {
        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("user_code")]
        public string UserCode { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("fullname")]
        public string FullName { get; set; }

        [JsonProperty("fullname_eng")]
        public string FullNameEng { get; set; }

        [JsonProperty("name_small")]
        public string NameSmall { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("recipients")]
        public List<Recipient> Recipients { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
    }

    public class TipsServer : IDisposable
    {
        private class ServiceError : Exception
        {
            public ServiceError(HttpStatusCode status, string message) : base(message)
            {
                Status = status;
            }

            public HttpStatusCode Status { get; }
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly List<Admin> admins;
        private readonly TextWriter console;
        private readonly Random random = new Random();

        /// <summary>
        /// Codes sent and not yet confirmed: by what they confirm ("sms:phone", "email:user_code"...),
        /// the code and the value it confirms.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<string, string>> pending =
            new Dictionary<string, KeyValuePair<string, string>>();

        public TipsServer(string seedFile, TextWriter console)
        {
            admins = JsonConvert.DeserializeObject<List<Admin>>(File.ReadAllText(seedFile));
            this.console = console;
        }

        /// <summary>
        /// Serves under the prefix, e.g. http://127.0.0.1:5180/api/v2/, until disposed.
        /// </summary>
        public void Start(string prefix)
        {
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve(HttpListenerContext context)
        {
            var status = HttpStatusCode.OK;
            object answer;
            try
            {
                var path = context.Request.Url.AbsolutePath;
                var method = path.Substring(path.IndexOf("/user/", StringComparison.Ordinal) + 1);
                lock (admins)
                {
                    answer = Answer(method, context.Request);
                }
            }
            catch (ServiceError error)
            {
                status = error.Status;
                answer = new { error = new[] { error.Message } };
            }
            catch (Exception error)
            {
                status = HttpStatusCode.InternalServerError;
                answer = new { error = new[] { error.Message } };
            }

            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private object Answer(string method, HttpListenerRequest request)
        {
            var form = ReadForm(request);
            var token = request.Headers["X-CHAEVIE-TOKEN"];
            switch (method)
            {
                case "user/login/":
                    return Login(form);
                case "user/checkSms/":
                    return CheckSms(form);
                case "user/getUserInfo/":
                    return UserInfo(Authorize(request.QueryString["user_code"], token));
                case "user/getAdminPointUsers/":
                    return Authorize(request.QueryString["user_code"], token).Recipients;
                case "user/addNewUserToAdmin/":
                    return AddRecipient(Authorize(Field(form, "user_code"), token), form);
                case "user/editAdminInfo/":
                    return EditInfo(Authorize(Field(form, "user_code"), token), form);
                case "user/editEmail/":
                    return Change(Authorize(Field(form, "user_code"), token), form, "email", "Письмо на",
                        (admin, email) => admin.Email = email);
                case "user/editPhone/":
                    return Change(Authorize(Field(form, "user_code"), token), form, "phone", "SMS на",
                        (admin, phone) => admin.Phone = phone);
                case "user/deleteAdminUser/":
                {
                    var admin = Authorize(Field(form, "user_code"), token);
                    var id = Field(form, "id");
                    if (admin.Recipients.RemoveAll(r => r.Code == id || r.Id.ToString() == id) == 0)
                        throw new ServiceError(HttpStatusCode.NotFound, "Получатель не найден");
                    return new { };
                }
                default:
                    throw new ServiceError(HttpStatusCode.NotFound, "Метод не найден");
            }
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            var form = new Dictionary<string, string>();
            if (request.ContentType == null || !request.ContentType.StartsWith("multipart/form-data"))
                return form;

            var content = new StreamContent(request.InputStream);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType);
            foreach (var part in content.ReadAsMultipartAsync().Result.Contents)
                form[part.Headers.ContentDisposition.Name.Trim('"')] = part.ReadAsStringAsync().Result;
            return form;
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            if (!form.TryGetValue(name, out var value))
                throw new ServiceError(HttpStatusCode.BadRequest, "Не передано поле " + name);
            return value;
        }

        private Admin Authorize(string userCode, string token)
        {
            var admin = admins.FirstOrDefault(a => a.UserCode == userCode);
            if (admin == null || admin.Token == null || admin.Token != token)
                throw new ServiceError(HttpStatusCode.Unauthorized, "Неверный токен");
            return admin;
        }

        private static object UserInfo(Admin admin)
        {
            return new
            {
                user_id = admin.UserId,
                user_code = admin.UserCode,
                fullname = admin.FullName,
                name_small = admin.NameSmall,
                email = admin.Email,
                city = admin.City,
                address = admin.Address
            };
        }

        private Admin AdminByPhone(Dictionary<string, string> form)
        {
            var phone = Field(form, "phone");
            return admins.FirstOrDefault(a => a.Phone == phone)
                   ?? throw new ServiceError(HttpStatusCode.NotFound, "Администратор с номером " + phone + " не найден");
        }

        /// <summary>
        /// Sends a sign-in code by SMS to the administrator's phone.
        /// </summary>
        private object Login(Dictionary<string, string> form)
        {
            var admin = AdminByPhone(form);
            Field(form, "user_type");
            return Send("sms:" + admin.Phone, admin.Phone, "SMS на");
        }

        /// <summary>
        /// Signs in with the code that Login sent.
        /// </summary>
        private object CheckSms(Dictionary<string, string> form)
        {
            var admin = AdminByPhone(form);
            Confirm("sms:" + admin.Phone, admin.Phone, Field(form, "code"));
            admin.Token = Guid.NewGuid().ToString("N");
            return new { token = admin.Token, user_id = admin.UserId, user_code = admin.UserCode };
        }

        private object AddRecipient(Admin admin, Dictionary<string, string> form)
        {
            var phone = Field(form, "phone");
            if (!Regex.IsMatch(phone, @"^\+?[0-9]{10,11}$"))
                throw new ServiceError(HttpStatusCode.BadRequest, "Неверный номер телефона: " + phone);

            var id = admins.SelectMany(a => a.Recipients).Select(r => r.Id).DefaultIfEmpty().Max() + 1;
            var recipient = new Recipient
            {
                Id = id,
                IsActive = 1,
                FullName = Field(form, "fullname"),
                Code = "R" + id,
                Phone = phone,
                Rating = "0",
                PayUrl = "https://tips.example/pay/R" + id,
                Tips = "0"
            };
            admin.Recipients.Add(recipient);
            return new { id = recipient.Id.ToString(), code = recipient.Code, pay_url = recipient.PayUrl };
        }

        private static object EditInfo(Admin admin, Dictionary<string, string> form)
        {
            admin.NameSmall = Field(form, "name_small");
            admin.FullName = Field(form, "fullname");
            if (form.TryGetValue("fullname_eng", out var fullNameEng))
                admin.FullNameEng = fullNameEng;
            if (form.TryGetValue("city", out var city))
                admin.City = city;
            if (form.TryGetValue("address", out var address))
                admin.Address = address;
            return UserInfo(admin);
        }

        /// <summary>
        /// Without a code: sends one for the new value. With the code it was sent with: makes the change.
        /// </summary>
        private object Change(Admin admin, Dictionary<string, string> form, string field, string how,
            Action<Admin, string> apply)
        {
            var key = field + ":" + admin.UserCode;
            var value = Field(form, field);
            if (!form.TryGetValue("code", out var code))
                return Send(key, value, how);

            Confirm(key, value, code);
            apply(admin, value);
            return UserInfo(admin);
        }

        private object Send(string key, string value, string how)
        {
            var code = random.Next(1000, 10000).ToString();
            pending[key] = new KeyValuePair<string, string>(code, value);
            console.WriteLine("{0} {1}: код {2}", how, value, code);
            console.Flush();
            return new { };
        }

        private void Confirm(string key, string value, string code)
        {
            if (!pending.TryGetValue(key, out var sent) || sent.Key != code || sent.Value != value)
                throw new ServiceError(HttpStatusCode.BadRequest, "Неверный код подтверждения");
            pending.Remove(key);
        }
    }
}
