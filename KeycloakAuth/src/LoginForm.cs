/*
 * Runs an interactive login against an OpenID Connect server. It fetches the server's HTML login
 * page, uses HtmlAgilityPack to read the form action URL out of each response, and posts to it
 * with one shared RestClient. The flow goes from username and password, to a one-time code panel,
 * sometimes through a password-update dialog. It ends by exchanging the authorization code from
 * the redirect fragment for tokens, which are stored in AuthResult with DialogResult set to OK.
 * The response fields carry state between steps: _lastResponse is the page the next step parses,
 * and cookies always come from _pageResponse. An expired session restarts the chain with LoadPage
 * followed by VerifyUsernameAndPasssword.
 */
using CommonLib;
using CommonLib.Common;
using HtmlAgilityPack;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Web;
using KeycloakAuth;
using HtmlDocument = HtmlAgilityPack.HtmlDocument;

namespace KeycloakAuth
{
    public partial class LoginForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Validated by CheckKeycloakSettings before it is stored. BaseUrl, Realm, Client and
        /// SuccessPageUrl are combined into the auth, token and required-action URLs and into the
        /// redirect checks.
        /// </summary>
        private readonly KeycloakSettings _keycloakSettings;
        /// <summary>
        /// One client serves every request in the flow. The content checks below match English
        /// server phrases, and the Accept-Language header added in the constructor asks the server
        /// for English pages.
        /// </summary>
        private readonly RestClient _restClient;
        /// <summary>
        /// Response to the initial auth page request. CopyCookies reads its cookies for every later
        /// POST, so LoadPage must have completed before any other step posts.
        /// </summary>
        private RestResponse _pageResponse;
        /// <summary>
        /// Response to the username/password POST. The code-confirm and resend handlers check that
        /// its Content still contains "Enter access code" before they post.
        /// </summary>
        private RestResponse _loginResponse;
        /// <summary>
        /// Response to the one-time code POST. Its final ResponseUri decides between staying on the
        /// code page, the password-update step and the success redirect.
        /// </summary>
        private RestResponse _confirmOTPCodeResponse;
        private RestResponse _updatePasswordResponse;
        /// <summary>
        /// The most recent page in the flow. Each step parses this HTML to find the next form's
        /// action URL, and ProcessSuccessUrl reads the code from its ResponseUri fragment.
        /// </summary>
        private RestResponse _lastResponse;
        /// <summary>
        /// In-memory log text. It is only appended to, and it is shown on demand in LogForm.
        /// </summary>
        private StringBuilder _logBuilder;
        public string Username { get { return UsernameTextBox.Text.Trim(); } } 
        /// <summary>
        /// Set only after the token response has been deserialized successfully, just before
        /// DialogResult becomes OK.
        /// </summary>
        public AuthResult AuthResult { get; set; }

        /// <summary>
        /// Throws ArgumentException from CheckKeycloakSettings before anything is stored if a
        /// required setting is blank. No request is sent here; the first HTTP call happens in the
        /// Load handler.
        /// </summary>
        public LoginForm(KeycloakSettings ks, string formCaption, string userName = null, string password = null)
        {
            InitializeComponent();
            CheckKeycloakSettings(ks);
            _keycloakSettings = ks;
            this.Text = formCaption;
            // The password is prefilled only when a username is also given; a password passed
            // alone is ignored.
            if (!string.IsNullOrEmpty(userName))
            {
                UsernameTextBox.Text = userName;
                if (!string.IsNullOrEmpty(password))
                {
                    PasswordTextBox.Text = password;
                }
            }
            _logBuilder = new StringBuilder();
            _restClient =new RestClient();
            _restClient.AddDefaultHeader("Accept-Language", "en-US");
        }

        /// <summary>
        /// Each of the four settings must be non-null and not whitespace. The first blank one
        /// throws ArgumentException, so later fields are not checked.
        /// </summary>
        private void CheckKeycloakSettings(KeycloakSettings ks)
        {
            if (string.IsNullOrWhiteSpace(ks.BaseUrl))
            {
                throw new ArgumentException("Параметр BaseUrl должен быть задан!");
            }
            if (string.IsNullOrWhiteSpace(ks.Realm))
            {
                throw new ArgumentException("Параметр Realm должен быть задан!");
            }
            if (string.IsNullOrWhiteSpace(ks.Client))
            {
                throw new ArgumentException("Параметр Client должен быть задан!");
            }
            if (string.IsNullOrWhiteSpace(ks.SuccessPageUrl))
            {
                throw new ArgumentException("Параметр SuccessPageUrl должен быть задан!");
            }
        }


        /// <summary>
        /// An async void event handler. LoadPage catches its own exceptions, so none reach the
        /// message loop from here.
        /// </summary>
        private async void LoginForm_Load(object sender, EventArgs e)
        {
            await LoadPage();
        }

        /// <summary>
        /// Clears the earlier step responses, shows the credentials panel and keeps LoginButton
        /// disabled until a login form action URL has been found in the page.
        /// </summary>
        private async Task LoadPage()
        {
            try
            {
                _pageResponse = null;
                _loginResponse = null;
                _confirmOTPCodeResponse = null;
                SetVisiblePanel(UsernamePasswordPanel);
                LoginButton.Enabled = false;
                // The query uses a fresh GUID for state and another for nonce on every load.
                // response_mode=fragment puts the returned code after '#' in the redirect URL,
                // which is where ProcessSuccessUrl looks for it.
                var additionalParams = $"client_id={_keycloakSettings.Client}" +
                              $"&redirect_uri={_keycloakSettings.SuccessPageUrl}{String.Format("&state={0}", Guid.NewGuid())}" +
                              "&response_mode=fragment&response_type=code&scope=openid roles" + String.Format("&nonce={0}", Guid.NewGuid());
                // The path is BaseUrl + "/realms/" + Realm + "/protocol/openid-connect/auth?"
                // followed by the query above. With Realm "r" the path segment is
                // "/realms/r/protocol/openid-connect/auth".
                var invalidUrl = _keycloakSettings.BaseUrl + "/realms/" + _keycloakSettings.Realm + "/protocol/openid-connect/auth?" + additionalParams;
                WriteLog("LoadPage: " + invalidUrl);
                var pageRequest = new RestRequest(invalidUrl, Method.Get);
                // If this request fails with an exception, the catch at the end of the method logs
                // it and shows a warning; LoginButton then stays disabled.
                _pageResponse = await _restClient.GetAsync(pageRequest);
                _lastResponse = _pageResponse;
                if (_lastResponse == null)
                {
                    MessageBoxWarning("Не получен ответ от сервера. Выполните рестарт приложения.");
                    return;
                }
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(_lastResponse.Content);
                // Takes the action attribute of the form whose id is kc-form-login and turns each
                // HTML-encoded "&amp;" back into "&". The result is null when no such form exists.
                string loginUrl = doc.DocumentNode.Descendants("form")
                             .Where(x => x.Attributes["id"].Value == "kc-form-login")
                            .Select(x => x.Attributes["action"])
                            .FirstOrDefault()?.Value.Replace("&amp;","&");
                if (string.IsNullOrEmpty(loginUrl))
                {
                    WriteLog("LoadPage: Не удалось извлечь URL для аутентификации по логину-паролю:");
                    WriteLog("Content=" + _lastResponse.Content);
                    throw new Exception("Не удалось извлечь URL для аутентификации по логину-паролю. Выполните рестарт приложения.");
                }
                // The URL is only logged here. VerifyUsernameAndPasssword extracts it again from
                // _lastResponse when the user submits.
                WriteLog("Извлечен loginUrl: " + loginUrl);
                LoginButton.Enabled = true;
            }
            catch (Exception ex)
            {
                WriteLog("Загрузка страницы аутентификации: " + ex.GetAllErrorMessages());
                MessageBoxWarning(ex.GetAllErrorMessages());
            }
        }

        /// <summary>
        /// The Enter-key handlers call this method directly with null arguments, so it runs whether
        /// or not LoginButton is enabled.
        /// </summary>
        private async void LoginButton_Click(object sender, EventArgs e)
        {
            try
            {
                await VerifyUsernameAndPasssword();
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages() + " " + ex.StackTrace);
                MessageBoxWarning(ex.GetAllErrorMessages());
            }
        }

        /// <summary>
        /// Requires a non-blank username, a non-empty password (whitespace alone counts as a
        /// password) and a loaded page. It also calls itself again after LoadPage when the server
        /// reports an expired session or page.
        /// </summary>
        private async Task VerifyUsernameAndPasssword()
        {
            if (string.IsNullOrWhiteSpace(UsernameTextBox.Text))
            {
                MessageBoxWarning("Введите логин!");
                return;
            }
            if (string.IsNullOrEmpty(PasswordTextBox.Text))
            {
                MessageBoxWarning("Введите пароль!");
                return;
            }
            if (_lastResponse == null)
            {
                MessageBoxWarning("Не получен ответ от сервера. Повторите действие!");
                return;
            }
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(_lastResponse.Content);
            // After a rejected attempt, _lastResponse holds that rejection page, so the next
            // attempt reads kc-form-login from it rather than from the first page.
            string loginUrl = doc.DocumentNode.Descendants("form")
                          .Where(x => x.Attributes["id"].Value == "kc-form-login")
                         .Select(x => x.Attributes["action"])
                         .FirstOrDefault()?.Value.Replace("&amp;", "&");
            if (string.IsNullOrEmpty(loginUrl))
            {
                // This throw happens before the try below, so it reaches the catch in
                // LoginButton_Click instead of the one in this method.
                throw new Exception("Не удалось извлечь URL для аутентификации по логину-паролю. Выполните рестарт приложения.");
            }
            // Posts the form fields username, password and an empty credentialId, carrying the
            // cookies from the auth page.
            var loginRequest = new RestRequest(loginUrl, Method.Post);
            loginRequest.AddParameter("username", UsernameTextBox.Text, true);
            loginRequest.AddParameter("password", PasswordTextBox.Text, true);
            loginRequest.AddParameter("credentialId", string.Empty, true);
            CopyCookies(_pageResponse, loginRequest);
            try
            {
                // The finally block re-enables LoginButton even when the POST throws; the OTP
                // branch below then disables it again.
                try
                {
                    LoginButton.Enabled = false;
                    _loginResponse = await _restClient.PostAsync(loginRequest);
                }
                finally
                {
                    LoginButton.Enabled = true;
                }
                _lastResponse = _loginResponse;
                // The response is inspected only if its final URI still contains the posted action
                // URL. A URI that does not contain it falls to the else branch and throws.
                if (_loginResponse.ResponseUri.AbsoluteUri.Contains(loginRequest.Resource))
                {
                    var content = _loginResponse.Content;
                    // The one-time code page swaps in the code panel. The status line names the
                    // delivery channel by matching "(SMS)" or "(EMAIL)" in the page without regard
                    // to case.
                    if (content.Contains("Enter access code"))
                    {
                        SetVisiblePanel(ConfirmOTPCodePanel);
                        LoginButton.Enabled = false;
                        OTPCodeTextBox.Focus();
                        if (content.ToLower().Contains("Enter access code(SMS)".ToLower()))
                        {
                            SetStatusText("Отправлено на Ваш телефон.", false);
                        }
                        else if (content.ToLower().Contains("Enter access code(EMAIL)".ToLower()))
                        {
                            SetStatusText("Отправлено на Вашу электронную почту.",  false);
                        }
                        else
                        {
                            SetStatusText("", false);
                        }
                        WriteLog("Результат проверки логина-пароля: OK.");
                    }
                    else if (_loginResponse.Content.IndexOf("Invalid username or password") >= 0)
                    {
                        _lastResponse = _loginResponse;

                        SetStatusText("Неверный логин/email или пароль", true);
                        WriteLog("Результат проверки логина-пароля: Invalid username or password.");
                    }
                    else if (_loginResponse.Content.IndexOf("Account is disabled, contact your administrator.") >= 0)
                    {
                        _lastResponse = _loginResponse;

                        SetStatusText("Ваша учетная запись отключена, обратитесь к администратору УЦ.", true);
                        WriteLog("Account is disabled, contact your administrator.");
                    }
                    else if (_loginResponse.Content.IndexOf("Username already exists.") >= 0)
                    {
                        _lastResponse = _loginResponse;

                        SetStatusText("Существует несколько пользователей с таким email, обратитесь к администратору УЦ.", true);
                        WriteLog("Username already exists.");
                    }
                    else if (content.Contains("Action expired. Please continue with login now."))
                    {
                        WriteLog("Action expired. Please continue with login now.");
                        SetStatusText("", false);
                        Application.DoEvents();
                        MessageBoxWarning("Сессия устарела. Будет произведена повторная аутентификация по логину и паролю. Вам будет выслан новый код OTP.");
                        await LoadPage();
                        await VerifyUsernameAndPasssword();
                    }
                    else if (content.Contains("Page has expired"))
                    {
                        WriteLog("Page has expired");
                        WriteLog("Content = " + content);
                        await LoadPage();
                        await VerifyUsernameAndPasssword();
                    }
                    else
                    {
                        WriteLog("Content=" + _loginResponse.Content);
                        throw new Exception("Не удалось определить состояние потока формы ввода логина-пароля.");
                    }
                }
                else
                {
                    WriteLog("Content=" + _loginResponse.Content);
                    throw new Exception("Не удалось определить состояние потока формы ввода логина-пароля.");
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages() + " " + ex.StackTrace);
                MessageBoxWarning(ex.GetAllErrorMessages());
            }
        }

        /// <summary>
        /// Needs a non-empty trimmed code and a _loginResponse that is still the one-time code page
        /// before it posts.
        /// </summary>
        private async void ConfirmOTPCodeButton_Click(object sender, EventArgs e)
        {
            try
            {
                var inputOTPCode = OTPCodeTextBox.Text.Trim();
                if (string.IsNullOrEmpty(inputOTPCode))
                {
                    MessageBoxWarning("Введите код OTP!");
                    return;
                }
                if (!_loginResponse.Content.Contains("Enter access code"))
                {
                    WriteLog("Content=" + _loginResponse.Content);
                    throw new Exception("Поток аутентификации не находится на странице подтверждения кода OTP");
                }
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(_lastResponse.Content);
                // Uses the action of the first form in the page, whatever its id.
                string confirmOTPCodeUrl = doc.DocumentNode.Descendants("form")
                                .Select(x => x.Attributes["action"])
                                .FirstOrDefault()?.Value.Replace("&amp;", "&");
                if (string.IsNullOrEmpty(confirmOTPCodeUrl))
                {
                    throw new Exception("Не удалось извлечь URL для подтверждения кода OTP");
                }
                var confirmOTPCodeRequest = new RestRequest(confirmOTPCodeUrl, Method.Post);
                // The code goes in the emailCode field whichever channel delivered it.
                confirmOTPCodeRequest.AddParameter("emailCode", inputOTPCode, true);
                CopyCookies(_loginResponse, confirmOTPCodeRequest);
                try
                {
                    _confirmOTPCodeResponse = await _restClient.PostAsync(confirmOTPCodeRequest);
                    _lastResponse = _confirmOTPCodeResponse;
                }
                catch (Exception ex)
                {
                    // A redirect status raised as an exception with this message is treated as an
                    // expired session: the code box is cleared and the login is redone, which has
                    // a new code sent.
                    if (ex.Message.Contains("Request failed with status code Redirect"))
                    {
                        WriteLog("Action expired. Please continue with login now.");
                        OTPCodeTextBox.Clear();
                        MessageBoxWarning("Сессия устарела. Будет произведена повторная аутентификация по логину и паролю. Вам будет выслан новый код OTP.");
                        await LoadPage();
                        await VerifyUsernameAndPasssword();
                        return;
                    }
                    else
                    {
                        throw new Exception(ex.GetAllErrorMessages());
                    }
                }

                // Staying on the posted URL means the code page came back. A wrong code shows a
                // red status, an expiry restarts the login, and any other page leaves the form
                // unchanged.
                if (_confirmOTPCodeResponse.ResponseUri.AbsoluteUri.Contains(confirmOTPCodeRequest.Resource))
                {
                    if (_confirmOTPCodeResponse.Content.Contains("Invalid access code"))
                    {
                        WriteLog("Invalid access code.");
                        SetStatusText("Неверный код OTP", true);
                    }
                    else if (_confirmOTPCodeResponse.Content.Contains("Action expired. Please continue with login now."))
                    {
                        WriteLog("Action expired. Please continue with login now.");
                        OTPCodeTextBox.Clear();
                        MessageBoxWarning("Сессия устарела. Будет произведена повторная аутентификация по логину и паролю. Вам будет выслан новый код OTP.");
                        await LoadPage();
                        await VerifyUsernameAndPasssword();
                    }
                }
                else
                {
                    // A redirect to the UPDATE_PASSWORD required action opens a modal dialog and
                    // gives it UpdatePasswordActionProc as a callback. _lastResponse already holds
                    // that page for the callback to parse.
                    if (_confirmOTPCodeResponse.ResponseUri.AbsoluteUri.Contains(_keycloakSettings.BaseUrl + "/realms/" + _keycloakSettings.Realm + "/login-actions/required-action?execution=UPDATE_PASSWORD"))
                    {
                        var updatePasswordForm = new UpdatePasswordForm(UpdatePasswordActionProc);
                        updatePasswordForm.ShowDialog();
                    }
                    else if (_confirmOTPCodeResponse.ResponseUri.AbsoluteUri.Contains(_keycloakSettings.SuccessPageUrl))
                    {
                        // ProcessSuccessUrl is async void and is not awaited, so this handler
                        // returns before the token exchange finishes. Errors from that exchange
                        // are logged inside it and never reach the catch below.
                        ProcessSuccessUrl();
                    }
                    else
                    {
                        WriteLog("Content=" + _confirmOTPCodeResponse.Content);
                        throw new Exception("Не удалось определить состояние потока подтверждения кода OTP.");
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("Подтверждение OTP кода: " + ex.GetAllErrorMessages());
                MessageBoxWarning(ex.GetAllErrorMessages());
            }
        }

        /// <summary>
        /// Splits the final redirect URI at '#' and parses the fragment as a query string. For
        /// example, "&lt;SuccessPageUrl&gt;#state=s1&amp;code=c1" gives responseUrl[1] =
        /// "state=s1&amp;code=c1", and the code is "c1".
        /// </summary>
        private async void ProcessSuccessUrl()
        {
            WriteLog("Код OTP успешно подтвержден");
            var responseUrl = _lastResponse.ResponseUri.AbsoluteUri.Split('#');
            if (responseUrl.Length < 2)
            {
                WriteLog("Не удалось извлечь параметры для получения AccessToken");
                MessageBoxWarning("Не удалось извлечь параметры для получения AccessToken");
                return;
            }
            var queryParams = HttpUtility.ParseQueryString(responseUrl[1]);
            string authorizationCode = queryParams["code"];
            if (string.IsNullOrEmpty(authorizationCode))
            {
                WriteLog("Не удалось извлечь authorization_code из url");
                MessageBoxWarning("Не удалось извлечь authorization_code из url");
                return;
            }
            // Posts to the token endpoint as a form with grant_type authorization_code, client_id,
            // the code, and a redirect_uri equal to the one sent in the auth request.
            var tokenRequest = new RestRequest(_keycloakSettings.BaseUrl + "/realms/" + _keycloakSettings.Realm + "/protocol/openid-connect/token", Method.Post);
            tokenRequest.AddParameter("grant_type", "authorization_code", true);
            tokenRequest.AddParameter("client_id", _keycloakSettings.Client, true);
            tokenRequest.AddParameter("code", authorizationCode, true);
            tokenRequest.AddParameter("redirect_uri", _keycloakSettings.SuccessPageUrl, true);
            try
            {
                var tokenResponse = await _restClient.PostAsync(tokenRequest);
                // The body counts as a token response only if it starts with the exact text
                // {"access_token":. Any other body, including JSON that begins with a different
                // field, throws below.
                if (tokenResponse.Content.StartsWith("{\"access_token\":"))
                {
                    try
                    {
                        AuthResult = JsonConvert.DeserializeObject<AuthResult>(tokenResponse.Content);
                        WriteLog("AccessToken успешно получен.");
                        // On a form shown modally, setting DialogResult closes it and returns OK
                        // to the caller, who then reads AuthResult.
                        DialogResult = System.Windows.Forms.DialogResult.OK;
                    }
                    catch (Exception ex)
                    {
                        // A deserialization failure is only logged. The form stays open and no
                        // message is shown.
                        WriteLog("Ошибка при преобразовании строки в AuthData: " + ex.GetAllErrorMessages());
                        return;
                    }
                }
                else
                {
                    WriteLog("Content=" + tokenResponse.Content);
                    // Caught by the handler just below, so the user sees no message; the failure
                    // appears only in the log.
                    throw new Exception("Не удалось получить AccessToken по AuthorizationCode.");

                }
            }
            catch (Exception ex)
            {
                WriteLog("Получение AccessToken: " + ex.GetAllErrorMessages());
            }
        }

        /// <summary>
        /// Posts the code form again with an empty emailCode and resend=resendCode, then updates
        /// the status line with the channel the page names.
        /// </summary>
        private async void ResendOTPCodeButton_Click(object sender, EventArgs e)
        {
            try
            {
                OTPCodeTextBox.Clear();
                OTPCodeTextBox.Focus();
                if (!_loginResponse.Content.Contains("Enter access code"))
                {
                    throw new Exception("Поток аутентификации не находится на странице подтверждения кода OTP");
                }
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(_lastResponse.Content);
                string confirmOTPCodeUrl = doc.DocumentNode.Descendants("form")
                            .Select(x => x.Attributes["action"])
                            .FirstOrDefault()?.Value.Replace("&amp;", "&");
                if (string.IsNullOrEmpty(confirmOTPCodeUrl))
                {
                    throw new Exception("Не удалось извлечь URL для подтверждения кода OTP");
                }
                var confirmOTPCodeRequest = new RestRequest(confirmOTPCodeUrl, Method.Post);
                confirmOTPCodeRequest.AddParameter("emailCode", string.Empty, true);
                confirmOTPCodeRequest.AddParameter("resend", "resendCode", true);
                CopyCookies(_loginResponse, confirmOTPCodeRequest);
                try
                {
                    // Only _lastResponse is updated here. _loginResponse remains the code page
                    // that the checks above and in ConfirmOTPCodeButton_Click test.
                    _lastResponse = await _restClient.PostAsync(confirmOTPCodeRequest);
                }
                catch (Exception ex)
                {
                    if (ex.Message.Contains("Request failed with status code Redirect"))
                    {
                        WriteLog("Action expired. Please continue with login now.");
                        OTPCodeTextBox.Clear();
                        MessageBoxWarning("Сессия устарела. Будет произведена повторная аутентификация по логину и паролю. Вам будет выслан новый код OTP.");
                        await LoadPage();
                        await VerifyUsernameAndPasssword();
                        return;
                    }
                    else
                    {
                        throw new Exception(ex.GetAllErrorMessages());
                    }
                }

                if (_lastResponse.ResponseUri.AbsoluteUri.Contains(confirmOTPCodeRequest.Resource))
                {
                    // This check does not return, so after a restart the channel checks below run
                    // against whatever response the restart left in _lastResponse.
                    if (_lastResponse.Content.Contains("Action expired. Please continue with login now."))
                    {
                        WriteLog("Action expired. Please continue with login now.");
                        OTPCodeTextBox.Clear();
                        MessageBoxWarning("Сессия устарела. Будет произведена повторная аутентификация по логину и паролю. Вам будет выслан новый код OTP.");
                        await LoadPage();
                        await VerifyUsernameAndPasssword();
                    }
                    if (_lastResponse.Content.ToLower().Contains("Enter access code(SMS)".ToLower()))
                    {
                        SetStatusText("Отправлено на Ваш телефон.", false);
                    }
                    else if (_lastResponse.Content.ToLower().Contains("Enter access code(EMAIL)".ToLower()))
                    {
                        SetStatusText("Отправлено на Вашу электронную почту.", false);
                    }
                    else
                    {
                        SetStatusText("", false);
                    }
                }
                else
                {
                    WriteLog("Content=" + _lastResponse.Content);
                    throw new Exception("Не удалось определить состояние потока подтверждения кода OTP.");
                }
            }
            catch (Exception ex)
            {
                WriteLog("Запрос нового OTP кода: " + ex.GetAllErrorMessages());
                MessageBoxWarning(ex.GetAllErrorMessages());
            }
        }

        /// <summary>
        /// Finds the kc-passwd-update-form action in the required-action page and posts the
        /// username, an empty current password and the new password twice. Returns true only when
        /// the redirect reaches SuccessPageUrl.
        /// </summary>
        private async Task<bool> UpdatePasswordActionProc(string newPassword)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(_lastResponse.Content);
            string updatePasswordUrl = doc.DocumentNode.Descendants("form")
                          .Where(x => x.Attributes["id"].Value == "kc-passwd-update-form")
                         .Select(x => x.Attributes["action"])
                         .FirstOrDefault()?.Value.Replace("&amp;", "&");
            var updatePasswordRequest = new RestRequest(updatePasswordUrl, Method.Post);
            updatePasswordRequest.AddParameter("username", UsernameTextBox.Text, true);
            updatePasswordRequest.AddParameter("password", "", true);
            updatePasswordRequest.AddParameter("password-new", newPassword, true);
            updatePasswordRequest.AddParameter("password-confirm", newPassword, true);
            CopyCookies(_lastResponse, updatePasswordRequest);
            try
            {
                _updatePasswordResponse = await _restClient.PostAsync(updatePasswordRequest);
                _lastResponse = _updatePasswordResponse;
                if (_updatePasswordResponse.ResponseUri.AbsoluteUri.Contains(_keycloakSettings.SuccessPageUrl))
                {
                    // Starts the token exchange without awaiting it, so true is returned before
                    // AuthResult has been set.
                    ProcessSuccessUrl();
                    return true;
                }
                else if (_updatePasswordResponse.Content.Contains("Invalid password: must not be equal to any of last"))
                {
                    WriteLog("Некорректный пароль: Вы не можете использовать текущий пароль.");
                    Utils.MessageBoxWarning("Некорректный пароль: Вы не можете использовать текущий пароль.");
                }
                else
                {
                    WriteLog("Content: " + _lastResponse.Content);
                    WriteLog("Не удалось изменить пароль пользователя из за ошибки.");
                    Utils.MessageBoxError("Не удалось изменить пароль пользователя из за ошибки.");
                }
            }
            catch (Exception ex)
            {
                WriteLog("Не удалось изменить пароль пользователя из за ошибки: " + ex.GetAllErrorMessages());
                Utils.MessageBoxError("Не удалось изменить пароль пользователя из за ошибки: " + ex.GetAllErrorMessages());
            }
            return false;
        }

        /// <summary>
        /// Adds to the request every cookie received with _pageResponse, the auth page response
        /// stored by LoadPage.
        /// </summary>
        private void CopyCookies(RestResponse sourceResponse, RestRequest targetRequest)
        {
            foreach (System.Net.Cookie cookie in _pageResponse.Cookies)
            {
                targetRequest.AddCookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain);
            }
        }

        private void WriteLog(string message)
        {
            // AppendLine plus an extra NewLine leaves a blank line after each entry.
            _logBuilder.AppendLine(message + System.Environment.NewLine);
            return;
        }

        /// <summary>
        /// Opens a non-modal LogForm holding the log text as it was at the moment of the click;
        /// later entries do not appear in it.
        /// </summary>
        private void ShowAuthLogFormButton_Click(object sender, EventArgs e)
        {
            var form = new LogForm(_logBuilder.ToString());
            form.Show();;
        }

        /// <summary>
        /// An empty text clears the status line. Green marks information and red marks an error.
        /// </summary>
        private void SetStatusText(string text, bool isError)
        {
            StatusLabel.Text = text;
            StatusLabel.ForeColor = isError ? Color.Red : Color.Green;
        }

        /// <summary>
        /// When the constructor prefilled a username, focus starts in the password box.
        /// </summary>
        private void LoginForm_Shown(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(UsernameTextBox.Text))
            {
                UsernameTextBox.Focus();
            }
            else
            {
                PasswordTextBox.Focus();
            }
        }

        /// <summary>
        /// Both panels sit at the same spot on the form, so exactly one is shown. Any other panel
        /// argument hides both.
        /// </summary>
        private void SetVisiblePanel(DevExpress.XtraEditors.PanelControl panel)
        {
            UsernamePasswordPanel.Visible = ReferenceEquals(panel, UsernamePasswordPanel);
            ConfirmOTPCodePanel.Visible = ReferenceEquals(panel, ConfirmOTPCodePanel);
            if (ConfirmOTPCodePanel.Visible)
            {
                OTPCodeTextBox.Focus();
            }
        }

        /// <summary>
        /// Enter in the password box goes down the same path as the Login button.
        /// </summary>
        private void PasswordTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                LoginButton_Click(null, null);
            }
        }

        private void MessageBoxWarning(string text)
        {
            MessageBox.Show(text, "Предупреждение", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The form has KeyPreview set, so Ctrl+L opens the log from any focused control. The log
        /// button itself starts hidden.
        /// </summary>
        private void LoginForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.L && e.Control == true)
            {
                ShowAuthLogFormButton_Click(null, null);
            }
        }

        /// <summary>
        /// Enter in the code box submits the code, just like the confirm button.
        /// </summary>
        private void OTPCodeTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                ConfirmOTPCodeButton_Click(null, null);
            }
        }

        /// <summary>
        /// Enter in the username box submits if a password is already typed; otherwise it moves
        /// focus to the password box.
        /// </summary>
        private void UsernameTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                if (!String.IsNullOrEmpty(PasswordTextBox.Text))
                {
                    LoginButton_Click(null, null);
                }
                else
                {
                    PasswordTextBox.Focus();
                }
            }
        }
    }
}
