/*
 * Sends the Tips client API calls for the admin screens: SMS check, login, point users, user info,
 * and adding, deleting and editing records. Each method creates its own HttpClient and adds the
 * token header when the call needs one. It sends a multipart form by POST, or a GET with a
 * user_code query, and blocks on Result. The raw HttpResponseMessage is returned, so callers must
 * check the status and parse the body themselves. Every URL is the base address from settings
 * followed by a relative path.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using LormeDor.Back.Tips.ClientApi.DTOs;

namespace LormeDor.Back.Tips.ClientApi
{
    public static class ClientApiMethods
    {
        #region Адреса и имена данных
        /// <summary>
        /// Set once by the static constructor and shared by every call.
        /// </summary>
        private static readonly Uri _serverAddress;

        /// <summary>
        /// Form field names the server expects. The same name can carry different values depending
        /// on the method.
        /// </summary>
        private const string _phoneServerName = "phone";
        private const string _codeServerName = "code";
        private const string _userCodeServerName = "user_code";
        private const string _userTypeServerName = "user_type";
        private const string _idServerName = "id";
        private const string _fullnameServerName = "fullname";
        private const string _emailServerName = "email";
        private const string _NameSmallServerName = "name_small";
        private const string _FullNameEngServerName = "fullname_eng";
        private const string _cityServerName = "city";
        private const string _addressServerName = "address";

        /// <summary>
        /// Relative paths are appended to the base address as text, so a base address with a path
        /// must end with a slash.
        /// </summary>
        private const string _checkSmsUrl = "user/checkSms/";
        private const string _loginUrl = "user/login/";
        private const string _getAdminPointUsersUrl = "user/getAdminPointUsers/";
        private const string _getUserInfoUrl = "user/getUserInfo/";
        private const string _deleteAdminUserUrl = "user/deleteAdminUser/";
        private const string _addNewUserToAdminUrl = "user/addNewUserToAdmin/";
        private const string _editAdminInfoUrl = "user/editAdminInfo/";
        private const string _editEmailUrl = "user/editEmail/";
        private const string _editPhoneUrl = "user/editPhone/";

        /// <summary>
        /// Prefix for the query string that GET requests append the user code to.
        /// </summary>
        private const string _userCodeHeader = "?user_code=";

        /// <summary>
        /// Header that carries the token on calls that need authorization. CheckSms and Login do
        /// not send it.
        /// </summary>
        private const string _authType = "X-CHAEVIE-TOKEN";

        /// <summary>
        /// Runs once before first use. If UrlTips is not a valid absolute URI, the Uri constructor
        /// throws, and every later use of the class fails with a TypeInitializationException.
        /// </summary>
        static ClientApiMethods()
        {
            _serverAddress = new Uri(Properties.Settings.Default.UrlTips);
        }
        #endregion
        #region 
        /// <summary>
        /// Posts the phone number and SMS code. The Token property of the request is not sent.
        /// </summary>
        public static HttpResponseMessage CheckSms(RequestSms sms)
        {
            try
            {
                //тип данных отправки
                var http = new HttpClient();
                var form = new MultipartFormDataContent();
                form.Add(new StringContent(sms.Phone), _phoneServerName);
                form.Add(new StringContent(sms.Code), _codeServerName);
                // Result blocks the calling thread until the response arrives. A failed request
                // surfaces as an AggregateException, which the catch passes on to the caller.
                return http.PostAsync(_serverAddress + _checkSmsUrl, form).Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Has no try block, so exceptions reach the caller directly, in the same way.
        /// </summary>
        public static HttpResponseMessage Login(RequestLogin  login)
        {
            var http = new HttpClient();
            var form = new MultipartFormDataContent();
            form.Add(new StringContent(login.Phone), _phoneServerName);
            // ToString on the enum gives its name, so the form carries the text Administrator and
            // not the number 2.
            form.Add(new StringContent(RequestLogin.UserTypes.Administrator.ToString()), _userTypeServerName);
            return http.PostAsync(_serverAddress + _loginUrl, form).Result;
        }

        public static HttpResponseMessage GetAdminPointUsers(string code,string token)
        {
            try
            {
                //тип данных отправки
                var http = new HttpClient();
                http.DefaultRequestHeaders.Add(_authType, token);
                // The code is appended without escaping, so it must already be valid inside a
                // query string.
                return http.GetAsync(_serverAddress + _getAdminPointUsersUrl + _userCodeHeader + code).Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static HttpResponseMessage GetUserInfo(string code, string token)
        {
            try
            {
                //тип данных отправки
                var http = new HttpClient();
                http.DefaultRequestHeaders.Add(_authType, token);
                return http.GetAsync(_serverAddress + _getUserInfoUrl + _userCodeHeader + code).Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The administrator's code goes under user_code, and the second argument goes under id.
        /// </summary>
        public static HttpResponseMessage DeleteAdminUser(string adminCode, string usercCode, string token)
        {
            try
            {
                //тип данных отправки
                var http = new HttpClient();
                http.DefaultRequestHeaders.Add(_authType, token);
                var form = new MultipartFormDataContent();
                form.Add(new StringContent(adminCode), _userCodeServerName);
                form.Add(new StringContent(usercCode), _idServerName);
                return http.PostAsync(_serverAddress + _deleteAdminUserUrl, form).Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// StringContent rejects null, so UserCode, Phone and FullName must all be set.
        /// </summary>
        public static HttpResponseMessage AddNewUserToAdmin(RequestAddNewUserToAdmin requestAddNewUserToAdmin, string token)
        {
            try
            {
                //тип данных отправки
                var http = new HttpClient();
                http.DefaultRequestHeaders.Add(_authType, token);
                var form = new MultipartFormDataContent();
                form.Add(new StringContent(requestAddNewUserToAdmin.UserCode), _userCodeServerName);
                form.Add(new StringContent(requestAddNewUserToAdmin.Phone), _phoneServerName);
                form.Add(new StringContent(requestAddNewUserToAdmin.FullName), _fullnameServerName);
                return http.PostAsync(_serverAddress + _addNewUserToAdminUrl, form).Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// UserCode, NameSmall and FullName are always sent and must not be null.
        /// </summary>
        public static HttpResponseMessage EditAdminInfo(RequestEditAdminInfo requestEditAdminInfo, string token)
        {
            try
            {
                //тип данных отправки
                var http = new HttpClient();
                http.DefaultRequestHeaders.Add(_authType, token);
                var form = new MultipartFormDataContent();
                form.Add(new StringContent(requestEditAdminInfo.UserCode), _userCodeServerName);
                form.Add(new StringContent(requestEditAdminInfo.NameSmall), _NameSmallServerName);
                form.Add(new StringContent(requestEditAdminInfo.FullName), _fullnameServerName);

                // Optional fields are left out when they are null or empty, so this call cannot
                // send an empty value for them.
                if (!string.IsNullOrEmpty(requestEditAdminInfo.FullNameEng))
                {
                    form.Add(new StringContent(requestEditAdminInfo.FullNameEng), _FullNameEngServerName);
                }

                if (!string.IsNullOrEmpty(requestEditAdminInfo.City))
                {
                    form.Add(new StringContent(requestEditAdminInfo.City), _cityServerName);
                }

                if (!string.IsNullOrEmpty(requestEditAdminInfo.Address))
                {
                    form.Add(new StringContent(requestEditAdminInfo.Address), _addressServerName);
                }
                return http.PostAsync(_serverAddress + _editAdminInfoUrl, form).Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The user code parameter goes under user_code, while emailCode goes under code and is
        /// sent only when it is non-empty.
        /// </summary>
        public static HttpResponseMessage EditEmail(string email,string emailCode, string code, string token)
        {
            try
            {
                //тип данных отправки
                var http = new HttpClient();
                http.DefaultRequestHeaders.Add(_authType, token);
                var form = new MultipartFormDataContent();
                form.Add(new StringContent(email), _emailServerName);
                form.Add(new StringContent(code), _userCodeServerName);
                if (!string.IsNullOrEmpty(emailCode))
                { 
                    form.Add(new StringContent(emailCode), _codeServerName); 
                }
                return http.PostAsync(_serverAddress + _editEmailUrl, form).Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uses the same field layout as EditEmail: the phone, the user code under user_code, and
        /// phoneCode under code only when it is non-empty.
        /// </summary>
        public static HttpResponseMessage EditPhone(string phone,string phoneCode, string code, string token)
        {
            try
            {
                //тип данных отправки
                var http = new HttpClient();
                http.DefaultRequestHeaders.Add(_authType, token);
                var form = new MultipartFormDataContent();
                form.Add(new StringContent(phone), _phoneServerName);
                form.Add(new StringContent(code), _userCodeServerName);
                if (!string.IsNullOrEmpty(phoneCode))
                {
                    form.Add(new StringContent(phoneCode), _codeServerName);
                }
                return http.PostAsync(_serverAddress + _editPhoneUrl, form).Result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
