/*
 * Main window of a certificate authority client. It lists the signed-in user's certificate
 * requests and certificates from the server, works with smart-card readers, and drives key pair
 * creation, document signing, revocation, suspension, resumption and root certificate
 * installation. The constructor stores the auth result for RestUtils and sends CommonObject
 * logging into WriteLog. An unawaited chain then loads the client record and after it the
 * certificates into _certificatesList, the single list the grid is bound to. Row actions pass
 * through GetCurrentCertRowFromGrid and lock the form while the card or server works. Changes on
 * the server end with LoadCertificates, a refocus and ValidateButtons, which enables the ribbon
 * from the focused row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using KeycloakAuth;
using Org.BouncyCastle.Cms;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using AutoUpdaterDotNET;
using CommonLib;
using CommonLib.Common;
using CommonLib.Dto.Result;
using Microsoft.Win32;
using CommonLib.Enums;
using CommonLib.Dto.Request;
using CommonLib.Dto;
using System.Configuration;
using CAClient.Properties;
using DevExpress.Utils.Menu;
using SmartCardLib;

namespace CAClient
{
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// CA client record for the signed-in user. It stays null until LoadClientDto finds one,
        /// and certificate loading and the request form both refuse to run without it.
        /// </summary>
        private ClientDto _clientDto = null;
        /// <summary>
        /// Also the source of GetCertificatesValidSerialNumbers, so the certificates offered for
        /// signing reflect the last reload, not the server's present state.
        /// </summary>
        private List<CertificateDto> _certificatesList = new List<CertificateDto>();
        /// <summary>
        /// File version of the running assembly, set in the constructor. It appears in the window
        /// title and is parsed by CompareVersions, so it must be a dotted numeric version.
        /// </summary>
        private string _softVersion;
        /// <summary>
        /// Holds the non-visual components created with it in InitializeComponent: the log context
        /// menu, style controller, both image lists and the grid popup menu. Dispose releases them
        /// through this container.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl1;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarButtonItem CreateCertificateRequestButton;
        private DevExpress.XtraEditors.StyleController styleController1;
        private DevExpress.XtraBars.BarButtonItem CheckIssuedCertificatesButton;
        private DevExpress.XtraBars.BarButtonItem CheckIsCertificateValidButton;
        /// <summary>
        /// One button covers both revocation and suspension. RevokeCertificateAction chooses the
        /// wording from the reason the dialog supplies.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem RevokeCertificateButton;
        private Panel panel1;
        private Label label4;
        private DevExpress.XtraEditors.SimpleButton RefreshSmartCardReadersButton;
        /// <summary>
        /// Its Text is the reader name handed to CryptoAPI and to the token dialogs. Typing is
        /// disabled in the designer, so the text can only come from the listed readers or be empty.
        /// </summary>
        private DevExpress.XtraEditors.ComboBoxEdit CardReadersComboBox;
        private Label Label2;
        private TextBox CommonNameTextBox;
        private Label label3;
        private TextBox EmailTextBox;
        private Label label1;
        private TextBox TemplateNameTextBox;
        private Label label8;
        private TextBox OrganizationTextBox;
        private Label label9;
        private TextBox LocationTextBox;
        private Label label10;
        private TextBox CountryTextBox;
        private GroupBox groupBox1;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private DevExpress.XtraGrid.GridControl CertificatesGrid;
        /// <summary>
        /// Main view of CertificatesGrid. Its focused row drives ValidateButtons and the popup
        /// menu, and it is the row every ribbon action works on.
        /// </summary>
        private DevExpress.XtraGrid.Views.Grid.GridView CertificatesGridView;
        private DevExpress.XtraGrid.Columns.GridColumn SubjectColumn;
        private DevExpress.XtraGrid.Columns.GridColumn CommonNameColumn;
        private Label label7;
        private TextBox LogTextBox;
        private Label label5;
        private DevExpress.XtraGrid.Columns.GridColumn NotBeforeColumn;
        private DevExpress.XtraGrid.Columns.GridColumn NotAfterColumn;
        /// <summary>
        /// Shows the integer status field through repositoryItemImageComboBox1, which maps each
        /// stored value to a caption and an icon from CertificatesGridImageList.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn CertificateClientStatusColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryItemImageComboBox1;
        private ImageList CertificatesGridImageList;
        private DevExpress.XtraEditors.Repository.RepositoryItemBreadCrumbEdit repositoryItemBreadCrumbEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn RequestIdColumn;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup2;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryItemImageComboBox2;
        private DevExpress.XtraBars.BarButtonItem InstallRootCertificatesButton;
        private DevExpress.XtraBars.BarButtonItem WriteCertificateToSmartCardButton;
        private DevExpress.XtraBars.BarButtonItem InstallRootCertificateButton;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryItemImageComboBox3;
        private DevExpress.XtraEditors.SimpleButton ReadSmartCardCertificatesButton;
        /// <summary>
        /// Bound to the on-card flag of each row. Its image combo shows the icon only for true and
        /// nothing for false.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn IsCertificateWrittenToSmartCardColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox repositoryItemImageComboBox4;
        private ImageList IsCertificateWrittenToSmartCardImageList;
        private DevExpress.XtraGrid.Columns.GridColumn CerialNumberColumn;
        private DevExpress.XtraBars.BarButtonItem DisplayCertificateButton;
        private DevExpress.XtraEditors.SimpleButton GetTokenSerialNumberButton;
        private DevExpress.XtraBars.BarButtonItem AboutButton;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup3;
        private DevExpress.XtraGrid.Columns.GridColumn PrivateKeyDeviceTypeNameColumn;
        private DevExpress.XtraGrid.Columns.GridColumn PrivateKeyDeviceNameColumn;
        private DevExpress.XtraGrid.Columns.GridColumn TokenSerialNumberColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit DeviceTypeIdLookUpEdit;
        private DevExpress.XtraBars.BarStaticItem СlearTextBarStaticItem;
        private ContextMenuStrip LogPopupMenu;
        private ToolStripMenuItem ClearLogPopupMenuItem;
        private DevExpress.XtraGrid.Columns.GridColumn SubjectSubTypeNameGridColumn;
        private DevExpress.XtraBars.BarButtonItem ResumeCertificateButton;
        private DevExpress.XtraEditors.SimpleButton ChangeTokenPinButton;
        /// <summary>
        /// Hidden in the designer, so ChangeTokenNameButton_Click only runs if the button is made
        /// visible.
        /// </summary>
        private DevExpress.XtraEditors.SimpleButton ChangeTokenNameButton;
        private DevExpress.XtraBars.BarButtonItem PushCertificateRequestButton;
        private DevExpress.XtraBars.PopupMenu CerrtificaetsGridPopupMenu;
        /// <summary>
        /// Filled by RefreshTokenNameLabel with the name read from the chosen token, and blanked
        /// when no reader is chosen.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl TokenNameLabel;

        public MainForm(AuthResult authResult)
        {
            // Must run first, because every later step in the constructor reads or binds designer
            // controls.
            InitializeComponent();
            // Set before any server call. LoadClientDto later reads the user id back from this
            // shared property.
            RestUtils.AuthResult = authResult;
            try
            {
                IconOptions.Icon = Properties.Resources.AppIcon;

                Utils.AppCaption = "Keyvora: Управление ключами";
                // The file version resource of the executing assembly supplies the version shown
                // in the title and compared with the server.
                var fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

                _softVersion = fvi.FileVersion;
                Text = "Keyvora: Управление ключами v." + _softVersion;

                // From here on, code that logs through CommonObject.WriteLog writes into this
                // form's log box.
                CommonObject.WriteLog = WriteLog;

                // Bound while the list is still empty. ValidateButtons then finds no focused row
                // and leaves every row action disabled until data arrives.
                CertificatesGrid.DataSource = _certificatesList;
                ValidateButtons();
                // Not awaited. The constructor returns while the client and certificates load, so
                // the form can appear before the grid is filled.
                LoadInitialData();
            }
            catch (Exception ex)
            {
                // Only failures from the synchronous setup above reach here. The loading chain
                // catches and logs its own.
                WriteLog(ex.GetAllErrorMessages());
            }
        }

        /// <summary>
        /// Runs at construction without awaiting. The client must load before the certificates,
        /// because LoadCertificates queries by _clientDto.Id. Both callees catch their own
        /// exceptions, so nothing escapes this async void.
        /// </summary>
        private async void LoadInitialData()
        {
            await LoadClientDto();
            await LoadCertificates();
        }

        private async Task LoadClientDto()
        {
            try
            {
                // Loads only once. Later callers return at once while a client is cached, so a
                // failed lookup leaves _clientDto null and the next LoadCertificates tries again.
                if (_clientDto != null)
                {
                    return;
                }
                // The user id comes from the stored auth result. A null answer means the server
                // knows no CA client for that user.
                _clientDto = await RestUtils.GetClientByUserId(RestUtils.AuthResult.GetUserId());
                if (_clientDto == null)
                {
                    string msg = @"Не найден клиент УЦ с данным идентификатором пользователя. Приложение будет закрыто. Обратитесь к администратору.";
                    WriteLog(msg);
                    Utils.MessageBoxError(msg);
                    // Closing from here still lets the rest of the startup chain run.
                    // LoadCertificates checks _clientDto for null again before using it.
                    Close();
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged. _clientDto stays null, so later calls to
                // LoadCertificates retry the lookup.
                WriteLog("Ошибка загрузки данных по клиенту: " + ex.GetAllErrorMessages());

            }
        }

        private void WriteLog(string msg, bool isImportant = false, bool isClosingApp = false)
        {
            // The whole body is guarded so that logging never throws back into a caller that is
            // often itself a catch block. A failure here goes to the console only.
            try
            {

                // Expired sessions are detected only by this exact text inside the logged message.
                // The user gets a warning dialog as well as the log line.
                if (msg.Contains("Ваша сессия истекла, пожалуйста выполните повторный вход в программу!"))
                {
                    Utils.MessageBoxWarning("Ваша сессия истекла, пожалуйста выполните повторный вход в программу!");
                }
                // WriteLog is handed to CommonObject and to CryptoAPI as a callback, so it may be
                // called off the UI thread. The append is marshalled to the thread that owns
                // LogTextBox.
                if (LogTextBox.InvokeRequired)
                {
                    LogTextBox.Invoke(new Action(() =>
                    {
                        AddLineToLogTextBox(msg);
                    }));
                }
                else
                {
                    AddLineToLogTextBox(msg);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void AddLineToLogTextBox(string msg)
        {
            // Above 10000 lines the whole log is wiped, not trimmed, so older entries disappear
            // all at once.
            if (LogTextBox.Lines.Length > 10000)
                LogTextBox.Clear();

            // Each entry is day.month.year hours:minutes:seconds, a tab, the message and a
            // newline, in local time.
            LogTextBox.AppendText(string.Format("{0:dd.MM.yyyy HH:mm:ss}\t{1}{2}", DateTime.Now, msg, Environment.NewLine));
        }

        private void RefreshCardReaders(bool isWriteResultToLog)
        {
            try
            {
                // CardNative is disposed after every listing, so no reader context is kept open
                // between refreshes.
                using (CardNative card = new CardNative())
                {
                    // The reader names returned here are what the combo box lists and what
                    // CryptoAPI later receives as cardReader.
                    string[] readers = card.ListReaders();
                    if (isWriteResultToLog)
                    {
                        WriteLog("Обнаружены смарт-карты:");
                        WriteLog(string.Join(Environment.NewLine, readers));
                    }

                    // The items are rebuilt each time. The typed text is kept and checked against
                    // the new list below, so a selected reader survives a refresh while it is
                    // still attached.
                    CardReadersComboBox.Properties.Items.Clear();

                    if (readers != null)
                    {
                        foreach (var reader in readers)
                        {
                            CardReadersComboBox.Properties.Items.Add(reader);
                        }

                        if (CardReadersComboBox.Text != String.Empty)
                        {
                            // The match is exact and case-sensitive, so a reader reported under a
                            // slightly different name counts as removed.
                            bool isValidCardReader = readers.Any(x => x == CardReadersComboBox.Text);

                            // The previously chosen reader has gone. The selection is cleared and
                            // the card certificate view is refreshed so it no longer shows the
                            // removed card.
                            if (!isValidCardReader)
                            {
                                CardReadersComboBox.SelectedIndex = -1;
                                // Passing false keeps the re-read out of the log. The grid's
                                // on-card column is refreshed for the now unselected reader.
                                ReadSmartCardCertificates(false);
                            }
                        }
                        else
                        {
                            // When nothing was chosen, the first reader is picked. Setting
                            // SelectedIndex fires CardReadersComboBox_SelectedIndexChanged, which
                            // reads that card.
                            if (CardReadersComboBox.Properties.Items.Count > 0)
                                CardReadersComboBox.SelectedIndex = 0;
                        }
                    }
                    else
                    {
                        // A null reader list is treated like no readers at all.
                        CardReadersComboBox.SelectedIndex = -1;
                        ReadSmartCardCertificates(false);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("Ошибка при обновлении списка старт-карт(токенов): " + ex.GetAllErrorMessages() + ".");
            }
        }

        /// <summary>
        /// Returns true whenever no exception occurred, even if the CA returned no result. False
        /// only means an exception was logged and shown.
        /// </summary>
        private async Task<bool> CreateCertificateRequest(SubjectDto subjectDto, string cardReader)
        {
            try
            {
                // The form stays locked through key generation, the server call and the signing
                // dialog, and is always unlocked in finally.
                Utils.LockForm(this, true);
                // The DTO describes the request before the server has it. The key device type is
                // SmartCard, and this computer's name is stored as the device name.
                CertificateDto certificateInfo = new CertificateDto();
                certificateInfo.CommonName = subjectDto.CommonName;
                certificateInfo.SubjectDN = subjectDto.SubjectName;
                certificateInfo.PrivateKeyDeviceTypeId = PrivateKeyDeviceTypes.SmartCard;
                certificateInfo.PrivateKeyDeviceName = Environment.MachineName;
                TokenManufacturers tokenManufacturer;
                // The token serial is read before the key pair is made, so the request sent to the
                // CA records which token holds the key.
                certificateInfo.TokenSerialNumber = CryptoAPI.GetCardSerialNumber(cardReader, out tokenManufacturer);
                certificateInfo.SubjectSubTypeId = subjectDto.SubjectSubTypeId;

                // CryptoAPI generates the key pair on the card in cardReader and builds the CSR.
                // It passes the CSR to RestUtils.AddCertificateRequestToCA itself, so this method
                // never sees the CSR.
                AddCertificateRequestToCAResultDto result = await CryptoAPI.CreateKeyPairAndCSR(cardReader, subjectDto, certificateInfo, WriteLog, RestUtils.AddCertificateRequestToCA);
                if (result != null)
                {
                    // A RequestId of 0 means no request was registered. The grid reload, the
                    // refocus and the signing step are then skipped, but the warning is still
                    // shown.
                    if (result.RequestId != 0)
                    {
                        await LoadCertificates();
                        // The grid sorts by RequestId descending, so the new request is usually
                        // the top row. Refocusing by value still finds it if it is not.
                        SetGridFocusedRow(CertificatesGridView, "RequestId", result.RequestId);
                    }
                    if (!string.IsNullOrWhiteSpace(result.WarningMessage))
                    {
                        Utils.MessageBoxWarning(result.WarningMessage);
                    }

                    // A non-empty ReportBody is the application document the user must sign. A
                    // null or empty body ends the method after the warning with nothing left to
                    // sign.
                    if (result.RequestId != 0 && result.ReportBody != null && result.ReportBody.Count > 0)
                    {
                        // Only certificates that are Valid and inside their validity window right
                        // now are offered for signing the application.
                        string[] certificateValidSerialNumbers = GetCertificatesValidSerialNumbers();

                        // DocSigningForm receives the report, the confirmation callback, a
                        // caption, the registry title and code, the request DTO and the serial
                        // numbers of certificates valid right now.
                        var form = new DocSigningForm(result.ReportBody.ToArray(),
                            CreateCertificateRequestPostSignedAction,
                            "Заявление на выдачу сертификата",
                            new DocumentRegistryDto() { Title = result.DocumentTitle, Code = result.DocumentRegistryCode },
                            certificateInfo, certificateValidSerialNumbers
                            );

                        // The list is reloaded only when the signing dialog reports OK. A
                        // cancelled dialog leaves the grid as it was after the first reload.
                        if (form.ShowDialog(this) == DialogResult.OK)
                        {
                            await LoadCertificates();
                            SetGridFocusedRow(CertificatesGridView, "RequestId", result.RequestId);
                        }
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages());
                Utils.MessageBoxError(ex.GetAllErrorMessages());
                return false;
            }
            finally
            {
                Utils.LockForm(this, false);
            }
        }

        /// <summary>
        /// DocSigningForm calls this after the PDF is signed. It confirms the request on the server
        /// with the signed bytes and the document registry data. selectedCertificate is not used
        /// here.
        /// </summary>
        private async Task CreateCertificateRequestPostSignedAction(byte[] pdfSignedBytes, CertificateDto certificateDto, DocumentRegistryDto documentRegistryDto, string tokenSerialNumber, System.Security.Cryptography.X509Certificates.X509Certificate2 selectedCertificate)
        {
            // Runs from inside the signing dialog. certificateDto.RequestId tells the server which
            // request the signed PDF confirms, and tokenSerialNumber is the value the dialog
            // passes in.
            var res = await RestUtils.ConfirmCertificateRequest(
                new ConfirmCertificateRequestRequestDto()
                {
                    RequestId = certificateDto.RequestId,
                    PdfSignedBytes = pdfSignedBytes,
                    DocumentTitle = documentRegistryDto.Title,
                    DocumentRegistryCode = documentRegistryDto.Code,
                    TokenSerialNumber = tokenSerialNumber
                });

            // A bill is shown only when the server returns a non-empty PDF. Otherwise confirmation
            // ends silently.
            if (res.BillReportPdfBytes != null &&
                res.BillReportPdfBytes.Length > 0)
            {
                // The bill is shown modally with no owner window and only for viewing. Nothing is
                // saved by this method.
                var form = new PreviewPdfDocumentForm(res.BillReportPdfBytes, "Счет на оплату");
                form.ShowDialog();
            }
        }

        private void RefreshCardReadersButton_Click(object sender, EventArgs e)
        {
            RefreshCardReaders(isWriteResultToLog: false);
        }

        /// <summary>
        /// Returns the focused row for Valid certificates. Revoked and suspended rows are returned
        /// only when isOnlyValid is false. InProcess rows, and any status not listed, give null.
        /// Every refusal except an unlisted status shows a warning first.
        /// </summary>
        private CertificateDto GetCurrentCertRowFromGrid(bool isOnlyValid)
        {
            // An empty list is checked first, so the user is asked to create keys rather than to
            // pick a row.
            if (_certificatesList.Count == 0)
            {
                Utils.MessageBoxWarning("Сначала создайте ключи и сертификат.");
                return null;
            }
            // The cast holds because the grid's only data source is _certificatesList, whose rows
            // are all CertificateDto.
            var currentCertRow = (CertificateDto)CertificatesGridView.GetFocusedRow();
            if (currentCertRow == null)
            {
                Utils.MessageBoxWarning("Сначала выберите сертификат в списке сертификатов.");
                return null;
            }
            // Example: a suspended row asked for with isOnlyValid false, as DisplayCertificate
            // does, is returned. The same row asked for by WriteCertificateToSmartCard gets the
            // suspended warning and null.
            switch (currentCertRow.CertificateClientStatus)
            {
                case CertificateClientStatuses.InProcess:
                    Utils.MessageBoxWarning("По данному запросу еще не выдан сертификат.");
                    break;
                case CertificateClientStatuses.Valid:
                    return currentCertRow;
                case CertificateClientStatuses.Revoke:
                    if (isOnlyValid)
                        Utils.MessageBoxWarning("Данный сертификат отозван. Дальнейшие действия с ним невозможны.");
                    else return currentCertRow;
                    break;
                case CertificateClientStatuses.Pause:
                    if (isOnlyValid)
                        Utils.MessageBoxWarning("Данный сертификат приостановлен. Дальнейшие действия с ним невозможны.");
                    else return currentCertRow;
                    break;
            }

            return null;
        }

        private void WriteCertificateToSmartCard()
        {
            try
            {
                // Only Valid rows may be written. Revoked, suspended and pending rows stop here
                // with a warning.
                var currentCertRow = GetCurrentCertRowFromGrid(isOnlyValid: true);
                if (currentCertRow == null)
                {
                    return;
                }

                // An index of -1 means no reader is chosen. This must be checked before the
                // reader's text is used as its name.
                if (CardReadersComboBox.SelectedIndex == -1)
                {
                    Utils.MessageBoxWarning("Выберите смарт-карту.");
                    return;
                }

                if (!Utils.MessageBoxConfirmation("Записать сертификат на смарт-карту?"))
                {
                    return;
                }

                Utils.LockForm(this, true);

                // The reader is named by the combo box text, not its index, because CryptoAPI
                // takes a reader name.
                string cardReader = CardReadersComboBox.Text;

                // RawCertificate holds the certificate as base64. A malformed value throws here
                // and ends in the catch.
                byte[] certBytes = Convert.FromBase64String(currentCertRow.RawCertificate);
                // The card write happens while the form is locked. Progress and errors from
                // CryptoAPI arrive through WriteLog.
                CryptoAPI.WriteCertificateToSmartCard(cardReader, certBytes, WriteLog);

            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages());
                Utils.MessageBoxError(ex.GetAllErrorMessages());
            }
            finally
            {
                Utils.LockForm(this, false);
            }

        }


        /// <summary>
        /// Asks the CA server for the status by serial number, unlike CheckIsCertificateValid,
        /// which checks the local certificate bytes.
        /// </summary>
        private async void CheckIsCertificateValidFromServer()
        {
            try
            {
                var currentCertRow = GetCurrentCertRowFromGrid(isOnlyValid: true);
                if (currentCertRow == null)
                {
                    return;
                }

                Utils.LockForm(this, true);
                // Only the serial number is sent. The server answers from its own records, so a
                // certificate revoked there shows as revoked even if the local row still says
                // Valid.
                var certStatus = await RestUtils.CheckIsValidCertificate(currentCertRow.SerialNumber);

                string msg;
                switch (certStatus)
                {
                    case CertificateStatuses.NotDetermined:

                        msg = "Не удалось завершить проверку статуса сертификата";
                        break;
                    case CertificateStatuses.Error:
                        msg = "Проверка статуса сертификата завершена с ошибкой";
                        break;
                    case CertificateStatuses.Revoked:
                        msg = "Сертификат был отозван";
                        break;
                    case CertificateStatuses.Valid:
                        msg = "Сертификат действителен";
                        break;
                    case CertificateStatuses.Expired:
                        msg = "Сертификат просрочен";
                        break;
                    case CertificateStatuses.Pending:
                        msg = "Сертификат ожидается";
                        break;

                    default:
                        // An enum value with no case is shown by its number, so new server
                        // statuses still produce a message.
                        msg = string.Format("Получен неизвестный статус сертификата: {0}", (int)certStatus);
                        break;
                }
                // Every message gets a closing period, including the unknown-status text.
                msg += ".";

                // The message is logged first, so the result stays in the log after the dialog is
                // closed.
                WriteLog(msg);

                // Only a Valid status is an information box. Every other status, including
                // Pending, is a warning.
                if (certStatus == CertificateStatuses.Valid)
                {
                    Utils.MessageBoxInformation(msg);
                }
                else
                {
                    Utils.MessageBoxWarning(msg);
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages());
            }
            finally
            {
                Utils.LockForm(this, false);
            }
        }

        /// <summary>
        /// Checks the stored certificate bytes locally through CryptoAPI. Revoked and suspended
        /// rows are allowed, so their state can be inspected too.
        /// </summary>
        private void CheckIsCertificateValid()
        {
            try
            {
                var currentCertRow = GetCurrentCertRowFromGrid(isOnlyValid: false);
                if (currentCertRow == null)
                {
                    return;
                }

                string message;
                // The stored base64 certificate is decoded and checked locally. The boolean alone
                // picks an information box or a warning, while the message supplies the text.
                var result = CryptoAPI.IsCertificateValid(Convert.FromBase64String(currentCertRow.RawCertificate), out message);

                // An empty message from the check is read as a valid certificate.
                string msg = @"Проверка сертификата: " + (String.IsNullOrEmpty(message) ? @"Действующий сертификат." : message);

                if (result)
                {

                    Utils.MessageBoxInformation(msg);
                }
                else
                {
                    Utils.MessageBoxWarning(msg);
                }


            }
            catch (Exception ex)
            {
                // Decoding or checking errors are only logged here, with no error box, unlike the
                // write and revoke paths.
                WriteLog(ex.GetAllErrorMessages());
            }
        }

        private void RevokeCertificate()
        {
            try
            {
                var currentCertRow = GetCurrentCertRowFromGrid(isOnlyValid: true);
                if (currentCertRow == null)
                {
                    return;
                }
                // The dialog drives the revocation through RevokeCertificateAction. Buttons are
                // revalidated afterwards because the focused row's status may have changed.
                var dlg = new CertificateRevocationForm(currentCertRow, RevokeCertificateAction);
                // The dialog blocks until closed. Any revocation it performs happens through
                // RevokeCertificateAction while it is open.
                dlg.ShowDialog();
                ValidateButtons();
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages());
                ValidateButtons();
            }
        }

        /// <summary>
        /// Handles both revocation and suspension. The reason in dto decides which. Returns true
        /// only after the server accepted the signed request and the list was reloaded.
        /// </summary>
        private async Task<bool> RevokeCertificateAction(CertificateDto currentCertRow, CertificateRevocationRequestDto dto, X509Certificate2 selectedCertificate)
        {
            try
            {
                Utils.LockForm(this, true);

                // selectedCertificate is the signer chosen in the dialog. The request data,
                // including the reason, travels in dto.
                var xmlResult = SignHelper.CreateCertificateRevocationRequestSignedXmlString(dto, selectedCertificate);

                // No signed XML, for example when signing did not complete, ends the action with
                // false and without a message.
                if (string.IsNullOrEmpty(xmlResult))
                {
                    return false;
                }

                // The token serial comes from the reader that holds the signing certificate, not
                // from the reader chosen in the combo box, so the two can differ.
                string cardReader = CryptoAPI.GetCertificateCardReaderName(selectedCertificate, WriteLog);
                TokenManufacturers tokenManufacturer;
                string tokenSerialNumber = CryptoAPI.GetCardSerialNumber(cardReader, out tokenManufacturer);

                // If the server call throws, the success message, the reload and the true result
                // are all skipped, and the catch reports the failure instead.
                await RestUtils.RevokeCertificate(new CertificateSignedRequestDto() { SignedXmlString = xmlResult, TokenSerialNumber = tokenSerialNumber, DocumentRegistryDto = dto.DocumentRegistryDto });

                // The CertificateHold reason means suspension. Every other reason is reported as
                // revocation.
                string msg = "Сертификат успешно " + (dto.RevocationReason != RevocationReasons.CertificateHold ? "отозван" : "приостановлен") + ".";

                // The reload replaces all rows, so focus is restored by RequestId afterwards.
                await LoadCertificates();
                // RequestId stays the same across the reload, so the revoked or suspended row is
                // focused again with its new status.
                SetGridFocusedRow(CertificatesGridView, "RequestId", currentCertRow.RequestId);
                WriteLog(msg);
                Utils.MessageBoxInformation(msg);
                return true;
            }
            catch (Exception ex)
            {
                string msg = $"Ошибка при отзыве сертификата: " + ex.GetAllErrorMessages();
                WriteLog(msg);
                Utils.MessageBoxError(msg);
                return false;
            }
            finally
            {
                Utils.LockForm(this, false);
            }
        }

        private void RefreshTokenNameLabel()
        {
            try
            {
                // An index of -1 or blank text both mean no reader, so the token name is cleared
                // without touching a device.
                if (CardReadersComboBox.SelectedIndex == -1 || string.IsNullOrWhiteSpace(CardReadersComboBox.Text))
                {
                    TokenNameLabel.Text = string.Empty;
                }
                else
                {
                    string cardReader = CardReadersComboBox.Text;
                    // Reading the name talks to the device. A card pulled out after selection
                    // fails here, and the catch shows both a log line and an error box.
                    var name = CryptoAPI.GetTokenName(cardReader);
                    TokenNameLabel.Text = name;
                }
            }
            catch (Exception ex)
            {

                var msg = "Ошибка обращения к устройству чтения смарт-карты(токена): " + ex.GetAllErrorMessages();
                WriteLog(msg);
                Utils.MessageBoxError(msg);

            }
        }


        /// <summary>
        /// Compares public keys as RSA/DSA XML, not whole certificates. Any store entry with the
        /// same key counts as installed, even if the certificate itself differs.
        /// </summary>
        private bool IsRootCertificateAlreadyInstalled(X509Certificate2 rootCert)
        {
            // Stays false when the store is empty or no entry's key matches.
            bool ret = false;
            using (X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                // Opened read-only, since this method only compares keys. InstallRootCertificate
                // reopens the store for writing.
                store.Open(OpenFlags.ReadOnly);
                foreach (var cert2 in store.Certificates)
                {
                    try
                    {
                        // PublicKey.Key throws NotSupportedException for key algorithms it cannot
                        // represent, for example ECC. Those entries are skipped rather than ending
                        // the search.
                        if (cert2.PublicKey.Key.ToXmlString(false) == rootCert.PublicKey.Key.ToXmlString(false))
                        {
                            ret = true;
                            break;
                        }
                    }
                    catch (NotSupportedException) { }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message);
                    }

                }
                store.Close();
            }
            return ret;
        }

        /// <summary>
        /// With isNeedCheckAlreadyInstalled the user is asked only when the root is missing.
        /// Without it, the certificate is added straight away, even if it is already present.
        /// </summary>
        private void InstallRootCertificate(bool isNeedCheckAlreadyInstalled)
        {

            X509Certificate2 rootCert;
            string msg;
            try
            {
                // Устанавливаем корневой сертификат как доверенный
                try
                {
                    // The root certificate is built from the embedded resource bytes, not from a
                    // file or the network.
                    rootCert = new X509Certificate2(Resources.ROOT_PMR_CA);

                }
                catch (Exception ex)
                {
                    // The load failure is rethrown with context, so the outer catch reports it
                    // once with the installation error prefix.
                    throw new Exception("Ошибка получения корневого сертификата из ресурса KEYVORAROOTCA: " + ex.GetAllErrorMessages());

                }

                if (isNeedCheckAlreadyInstalled)
                {
                    // Example: at startup with the root already trusted, the key comparison finds
                    // a match and the method returns with no prompt and no log.
                    var isCertInstalled = IsRootCertificateAlreadyInstalled(rootCert);
                    // Already installed, or declined by the user, returns silently with no log
                    // line.
                    if (isCertInstalled || !Utils.MessageBoxConfirmation("На компьютере не установлен корневой сертификат, необходимый для работы программы, установить его?"))
                    {
                        return;
                    }
                }

                // The current user's Root store is used, so no administrator rights are needed.
                // Windows shows its own confirmation dialog when a root is added there.
                using (X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
                {
                    store.Open(OpenFlags.ReadWrite);
                    // The certificate object from the resource is added as it is. The success
                    // message is set only after Add returns.
                    store.Add(rootCert);
                    msg = "Корневой сертификат успешно установлен.";
                }

                WriteLog(msg);
                Utils.MessageBoxInformation(msg);
            }

            catch (Exception ex)
            {
                msg = "Ошибка исталляции корневого сертификата: " + ex.GetAllErrorMessages();
                WriteLog(msg);
                Utils.MessageBoxError(msg);
            }
        }

        /// <summary>
        /// Writing under HKLM needs administrator rights. A failed write is only logged, so the
        /// program carries on with the values unchanged.
        /// </summary>
        private void SetupRegistryKeys()
        {
            try
            {
                // Both flags read below live under this provider key in the local machine hive.
                string key = @"SOFTWARE\Microsoft\Cryptography\Defaults\Provider\Microsoft Base Smart Card Crypto Provider";

                // Opened read-only first, so an ordinary user can still read the flags. A missing
                // key yields null, which is turned into the exception below.
                RegistryKey gropotKey = Registry.LocalMachine.OpenSubKey(key);
                bool isPrivateSignatureKeyImport = false;
                bool isPrivateExchangeKeyImport = false;

                if (gropotKey == null)
                {
                    throw new Exception("Не удается открыть ключ реестра \"" + key + "\".");
                }

                // A value counts as set only when its string form is exactly "1". A missing value
                // counts as unset.
                isPrivateSignatureKeyImport = gropotKey.GetValue("AllowPrivateSignatureKeyImport")?.ToString() == "1";
                isPrivateExchangeKeyImport = gropotKey.GetValue("AllowPrivateExchangeKeyImport")?.ToString() == "1";

                if (!isPrivateSignatureKeyImport || !isPrivateExchangeKeyImport)
                {
                    try
                    {
                        // Reopened writable only when a flag needs setting. Without administrator
                        // rights this throws, and the inner catch logs the hint to restart as
                        // administrator.
                        RegistryKey rgk = Registry.LocalMachine.OpenSubKey(key, true);
                        if (!isPrivateSignatureKeyImport)
                        {
                            // An int writes a DWORD of 1, which the string comparison above reads
                            // back as "1" on the next run.
                            rgk.SetValue("AllowPrivateSignatureKeyImport", 1);
                        }
                        if (!isPrivateExchangeKeyImport)
                        {
                            rgk.SetValue("AllowPrivateExchangeKeyImport", 1);
                        }
                        WriteLog("Установка ключей реестра успешно завершена.");
                    }
                    catch (Exception)
                    {
                        WriteLog("Ошибка при установке ключей реестра в ветке \"" + key + "\".");
                        WriteLog("Установка ключей реестра произойдет автоматически при запуске программы с правами администратора.");
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = "Ошибка при чтении и установке ключей реестра:" + Environment.NewLine + ex.GetAllErrorMessages() + Environment.NewLine
                    + "Возможна некорректная работа программы.";
                WriteLog(msg);
            }
        }

        private void DisplayCertificate()
        {
            try
            {
                var currentCertRow = GetCurrentCertRowFromGrid(isOnlyValid: false);
                if (currentCertRow == null)
                {
                    return;
                }

                // The base64 field is decoded into a fresh certificate object used only for this
                // view.
                X509Certificate2 x509Cert = new X509Certificate2(Convert.FromBase64String(currentCertRow.RawCertificate));
                // The standard Windows certificate dialog opens modally over this form's window.
                X509Certificate2UI.DisplayCertificate(x509Cert, this.Handle);
                // Reset frees the certificate's native handle as soon as the viewer closes.
                x509Cert.Reset();
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages());
            }
        }

        private void CreateCertificateRequestButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                // Both the client data and a chosen reader are required before the request form
                // opens. CreateCertificateRequest is passed in and runs from inside that form.
                if (_clientDto == null)
                {
                    Utils.MessageBoxWarning("Не загружены данные по клиенту УЦ.");
                    return;
                }
                if (CardReadersComboBox.SelectedIndex == -1)
                {
                    Utils.MessageBoxWarning("Выберите смарт-карту.");
                    return;
                }
                // The request form receives this form's CreateCertificateRequest and the client
                // data, and calls back with a subject and a reader name. That callback does the
                // key and CA work.
                var certReqForm = new CertificateRequestForm(CreateCertificateRequest, _clientDto);
                certReqForm.ShowDialog(this);

            }
            catch (Exception ex)
            {
                WriteLog("Ошибка открытия формы запроса на сертификат: " + ex.GetAllErrorMessages());
            }
        }

        /// <summary>
        /// Runs once the window is visible, so prompts appear over it. The order is root
        /// certificate, then card readers, then the version check. CheckNewVersion is not awaited.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            try
            {
                // True means check first, so a user who already trusts the root sees no prompt at
                // every start.
                InstallRootCertificate(true);
                // Passing false keeps the reader list out of the log on startup. Selecting the
                // first reader here reads its card.
                RefreshCardReaders(false);
                CheckNewVersion();
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages());
            }
        }

        private async void CheckNewVersion()
        {
            try
            {
                // The program name asks the server for this application's published version. An
                // empty answer ends the check quietly.
                var result = await RestUtils.GetSoftVersion("CAClient");
                if (result == null || String.IsNullOrEmpty(result.Version))
                {
                    return;
                }
                string serverSoftVer = result.Version;
                if ((CompareVersions(_softVersion, serverSoftVer) < 0) && Utils.MessageBoxConfirmation("Доступна новая версия программы.\n" +
                    "Текущая версия " + _softVersion + " - новая версия " + serverSoftVer + "\nЖелаете загрузить?"))
                {
                    // Starting the process hands the download page address to the shell. Nothing
                    // is downloaded by this program itself.
                    Process mozzila = new Process();
                    // Starting a URL as the file name lets the shell open it in the default
                    // browser.
                    mozzila.StartInfo.FileName = "https://ca.keyvora.example/downloads";
                    mozzila.Start();
                }

            }
            catch (Exception ex)
            {
                WriteLog("Ошибка проверки наличия новой версии: " + ex.GetAllErrorMessages());
            }
        }

        private int CompareVersions(string current, string next)
        {
            // Needs two to four dot-separated numeric parts. Missing parts compare as lower, so
            // 1.2 is less than 1.2.0.
            Version curr = new Version(current);
            // A null or non-numeric string throws here. CheckNewVersion catches that and logs it
            // as a version check error.
            return curr.CompareTo(new Version(next));
        }

        private void InstallRootCertificateButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // A manual install always adds the certificate. There is no presence check and no
            // question before Windows' own prompt.
            InstallRootCertificate(isNeedCheckAlreadyInstalled: false);
        }

        private void CheckIsCertificateValidButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            CheckIsCertificateValid();
        }

        private void RefreshSmartCardReadersButton_Click(object sender, EventArgs e)
        {
            RefreshCardReaders(isWriteResultToLog: false);
            // The token label is refreshed after the list, so it names whichever reader is
            // selected once the refresh is done.
            RefreshTokenNameLabel();
        }

        private void RevokeCertificateButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            RevokeCertificate();
        }

        /// <summary>
        /// Reloads from the server into the same list instance. currentRowId, when given and not
        /// empty, refocuses by Id. Otherwise focus is left to the grid.
        /// </summary>
        private async Task LoadCertificates(Guid? currentRowId = null)
        {
            try
            {
                if (_clientDto == null)
                {
                    await LoadClientDto();
                }
                if (_clientDto == null)
                {
                    Utils.MessageBoxWarning($"Не загружены данные по клиенту УЦ.");
                    return;
                }

                // Certificates are fetched by the client record's Id, not by the user id used to
                // find that client.
                var result = await RestUtils.GetCertificates(_clientDto.Id);
                // The grid is bound to this list object, so it is cleared and refilled in place,
                // never replaced. RefreshDataSource is then needed because a plain List raises no
                // change events.
                _certificatesList.Clear();

                // A null result throws inside AddRange after the list was cleared, leaving the
                // grid empty, and the catch logs it.
                _certificatesList.AddRange(result);

                CertificatesGrid.RefreshDataSource();

                if (currentRowId != null && currentRowId != Guid.Empty)
                {
                    // Only PushCertificateRequest_ItemClick passes an Id. Other callers refocus by
                    // RequestId themselves after this returns.
                    SetGridFocusedRow(CertificatesGridView, "Id", currentRowId);
                }
                // Buttons are revalidated on both success and failure, because focus may point at
                // a new or missing row.
                ValidateButtons();
                // Re-reading the card after each reload keeps the grid's on-card state matched to
                // the inserted token.
                ReadSmartCardCertificates(false);
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages());
                ValidateButtons();

            }
        }

        private void InstallRootCertificatesButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Same behaviour as InstallRootCertificateButton_ItemClick: no presence check and no
            // question before adding.
            InstallRootCertificate(isNeedCheckAlreadyInstalled: false);
        }

        private void WriteCertificateToSmartCardButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            WriteCertificateToSmartCard();
            // The card is re-read even when the write failed or was cancelled, so the grid always
            // shows what the card actually holds.
            ReadSmartCardCertificates(isWriteResultToLog: false);
            // Revalidating after the re-read keeps the write button in step with the on-card flag
            // of the focused row.
            ValidateButtons();
        }

        private void ReadSmartCardCertificatesButton_Click(object sender, EventArgs e)
        {
            // The only card re-read that writes its result to the log. The others pass false.
            ReadSmartCardCertificates(isWriteResultToLog: true);
        }

        private void CardReadersComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both steps run on every index change, including a change to -1.
            // RefreshTokenNameLabel then clears the label.
            ReadSmartCardCertificates(isWriteResultToLog: false);
            RefreshTokenNameLabel();
        }

        private void CertificatesGridView_DoubleClick(object sender, EventArgs e)
        {
            DisplayCertificate();
        }

        private void DisplayCertificateButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DisplayCertificate();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Read from the application config. A missing key gives null, which the whitespace
                // check treats as updater off.
                var autoUpdateUrl = ConfigurationManager.AppSettings["AutoUpdaterUrl"];
                if (!string.IsNullOrWhiteSpace(autoUpdateUrl))
                {
                    // The updater starts only when AutoUpdaterUrl is set in the application
                    // config.
                    AutoUpdater.Start(autoUpdateUrl);
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages());

            }
        }

        private void GetTokenSerialNumberButton_Click(object sender, EventArgs e)
        {
            // The combo box text is taken as the reader name. An empty text means no reader is
            // chosen.
            string cardReader = CardReadersComboBox.Text;
            if (String.IsNullOrEmpty(cardReader))
            {
                Utils.MessageBoxWarning("Выберите смарт-карту.");
                return;
            }
            string sn;
            TokenManufacturers tokenManufacturer;
            // The manufacturer value is required by the call but not shown. Only the serial number
            // reaches the user.
            sn = CryptoAPI.GetCardSerialNumber(cardReader, out tokenManufacturer);
            Utils.MessageBoxInformation($"Серийный номер=" + sn);
        }

        private void AboutButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var about = new AboutForm();
            about.ShowDialog(this);
        }

        private async void CheckIssuedCertificatesButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // async void lets the ribbon click return at once. LoadCertificates logs its own
            // failures.
            await LoadCertificates();
        }

        private void SetGridFocusedRow(DevExpress.XtraGrid.Views.Grid.GridView gridView, string fieldName, object value)
        {
            // Only columns added to the view are searched. With AutoPopulateColumns off, a field
            // that has no designer column is not found, and focus stays where it was.
            var findColumn = gridView.Columns.ColumnByFieldName(fieldName);
            if (findColumn == null)
            {
                return;
            }

            // The search starts at row 0. A negative handle means not found, and focus is then
            // left unchanged.
            int rowHandle = gridView.LocateByValue(0, findColumn, value);
            if (rowHandle >= 0)
            {
                gridView.FocusedRowHandle = rowHandle;
            }
        }

        private void LogPopupMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The menu holds just this one item. Clearing here only empties the box and does not
            // reset any counter.
            if (e.ClickedItem == ClearLogPopupMenuItem)
            {
                LogTextBox.Clear();
            }
        }

        /// <summary>
        /// Serial numbers of certificates the signing dialogs may offer as signers. Example: a
        /// Valid row whose NotAfter was yesterday is left out, and so is one whose NotBefore is
        /// tomorrow.
        /// </summary>
        private string[] GetCertificatesValidSerialNumbers()
        {
            // Both ends of the validity window are inclusive and compared in local time.
            string[] allowedCertClientStatuses = _certificatesList.Where(x => x.CertificateClientStatus == CertificateClientStatuses.Valid
            && x.NotBefore <= DateTime.Now && DateTime.Now <= x.NotAfter
            ).Select(x => x.SerialNumber).ToArray();

            return allowedCertClientStatuses;
        }

        private void CertificatesGridView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // Setting FocusedRowHandle in SetGridFocusedRow also raises this event, so buttons
            // follow programmatic refocus as well as clicks.
            ValidateButtons();
        }

        /// <summary>
        /// Everything is disabled first and then enabled from the focused row, so no button stays
        /// enabled when there is no row.
        /// </summary>
        private void ValidateButtons()
        {
            WriteCertificateToSmartCardButton.Enabled = false;
            DisplayCertificateButton.Enabled = false;
            CheckIsCertificateValidButton.Enabled = false;
            RevokeCertificateButton.Enabled = false;
            ResumeCertificateButton.Enabled = false;
            PushCertificateRequestButton.Enabled = false;

            // The cast is safe for the same reason as in GetCurrentCertRowFromGrid: every bound
            // row is a CertificateDto.
            var focusedRow = (CertificateDto)CertificatesGridView.GetFocusedRow();
            if (focusedRow == null)
            {
                return;
            }

            // Writing to the card depends only on the on-card flag, not on the status.
            // GetCurrentCertRowFromGrid still refuses rows that are not Valid.
            WriteCertificateToSmartCardButton.Enabled = !focusedRow.IsCertificateWrittenToSmartCard;
            DisplayCertificateButton.Enabled = !string.IsNullOrEmpty(focusedRow.RawCertificate);
            CheckIsCertificateValidButton.Enabled = focusedRow.CertificateClientStatus == CertificateClientStatuses.Valid ||
                focusedRow.CertificateClientStatus == CertificateClientStatuses.Pause;
            // Revocation and suspension both start only from Valid rows. A suspended row is
            // handled by Resume instead.
            RevokeCertificateButton.Enabled = focusedRow.CertificateClientStatus == CertificateClientStatuses.Valid;
            ResumeCertificateButton.Enabled = focusedRow.CertificateClientStatus == CertificateClientStatuses.Pause;
            // Requesting the certificate is offered for new requests and for requests waiting on
            // resumption.
            PushCertificateRequestButton.Enabled = focusedRow.CertificateClientStatus == CertificateClientStatuses.InProcess ||
                focusedRow.CertificateClientStatus == CertificateClientStatuses.InProcessForResume;
        }

        private void ResumeCertificateButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            ResumeCertificate();
        }

        /// <summary>
        /// Resumes a suspended certificate. The server builds the statement PDF, the user signs it
        /// in DocSigningForm, and ResumeCertificatePostSignedAction then sends the signed request.
        /// </summary>
        private async void ResumeCertificate()
        {
            try
            {
                // Passing false is required, because a suspended row, the only kind that can be
                // resumed, would otherwise be refused.
                var currentCertRow = GetCurrentCertRowFromGrid(isOnlyValid: false);
                if (currentCertRow == null)
                {
                    return;
                }


                            if (currentCertRow.CertificateClientStatus != CertificateClientStatuses.Pause)
                            {
                                Utils.MessageBoxWarning("Сертификат не находится в статусе \"Приостановлен\". Невозможно возобновить сертификат.");
                            }

                            // The server builds the resumption statement for this certificate's Id
                            // and reports whether an office visit is needed.
                            var reportData = await RestUtils.CreateStatementForRevokeResumeCertificateReport(new CreateStatementForRevokeResumeCertificateReportRequestDto()
                            {
                                RevokeResumeAction = RevokeResumeActions.Resume,
                                CertificateId = currentCertRow.Id
                            });

                // When the server requires an office visit, no document is offered for signing.
                if (reportData.IsNeedToVisitCAOffice)
                {
                    Utils.MessageBoxWarning("Вам необходимо обратиться в УЦ для возобновления сертификата.");
                    return;
                }

                // The registry title becomes the signing dialog's caption, and the whole registry
                // DTO goes through to the post-sign callback.
                string reportName = reportData.DocumentRegistryDto.Title;
                string[] certificateValidSerialNumbers = GetCertificatesValidSerialNumbers();

                var form = new DocSigningForm(reportData.ReportPdfBytes,
                    ResumeCertificatePostSignedAction,
                    reportName,
                    reportData.DocumentRegistryDto,
                    currentCertRow, certificateValidSerialNumbers
                    );

                // Shown with no owner window. Resumption itself happens in the callback while this
                // dialog is open.
                form.ShowDialog();
                ValidateButtons();
            }
            catch (Exception ex)
            {
                WriteLog(ex.GetAllErrorMessages());
                ValidateButtons();
            }
        }

        /// <summary>
        /// Mirrors RevokeCertificateAction. The signed PDF is wrapped in signed XML using the
        /// chosen certificate, and the token serial comes from that certificate's reader.
        /// </summary>
        private async Task ResumeCertificatePostSignedAction(byte[] pdfSignedBytes, CertificateDto certificateDto, DocumentRegistryDto documentRegistryDto, string tokenSerialNumber, System.Security.Cryptography.X509Certificates.X509Certificate2 selectedCertificate)
        {
            try
            {
                Utils.LockForm(this, true);

                var xmlResult = SignHelper.CreateCertificateResumeRequestSignedXmlString(
                    new ResumePausedCertificateRequestDto()
                    {
                        SerialNumber = certificateDto.SerialNumber,
                        PdfSignedBytes = pdfSignedBytes
                    },
                    selectedCertificate);

                // No signed XML ends the resumption silently. finally still unlocks the form.
                if (string.IsNullOrEmpty(xmlResult))
                {
                    return;
                }

                // The reader holding the signing certificate is located from the certificate, so
                // the signer's token may sit in any attached reader.
                string cardReader = CryptoAPI.GetCertificateCardReaderName(selectedCertificate, WriteLog);
                TokenManufacturers tokenManufacturer;
                string cardSerialNumber = CryptoAPI.GetCardSerialNumber(cardReader, out tokenManufacturer);

                await RestUtils.ResumeCertificate(
                    new CertificateSignedRequestDto()
                    {
                        SignedXmlString = xmlResult,
                        TokenSerialNumber = cardSerialNumber,
                        DocumentRegistryDto = documentRegistryDto
                    });

                string msg = "Сертификат успешно возобновлен.";

                // The reload replaces all rows, so focus is restored by RequestId afterwards.
                await LoadCertificates();
                // Focus returns to the same request by RequestId, so the row now shows its resumed
                // status.
                SetGridFocusedRow(CertificatesGridView, "RequestId", certificateDto.RequestId);

                WriteLog(msg);
                Utils.MessageBoxInformation(msg);
            }
            catch (Exception ex)
            {
                string msg = "Ошибка при возобновлении действия сертификата: " + ex.GetAllErrorMessages();
                WriteLog(msg);
                Utils.MessageBoxError(msg);
            }
            finally
            {
                Utils.LockForm(this, false);
            }
        }

        private void ChangeTokenPinButton_Click(object sender, EventArgs e)
        {
            try
            {
                string cardReader = CardReadersComboBox.Text;
                if (String.IsNullOrEmpty(cardReader))
                {
                    Utils.MessageBoxWarning("Выберите токен.");
                    return;
                }
                // The PIN dialog works on the reader named by the combo box text. Errors while it
                // is built are caught below.
                var form = new ChangeTokenPINForm(cardReader);
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                var msg = "Ошибка при смене PIN-кода токена: " + ex.GetAllErrorMessages();
                WriteLog(msg);
                Utils.MessageBoxError(msg);
            }
        }

        private void ChangeTokenNameButton_Click(object sender, EventArgs e)
        {
            try
            {
                string cardReader = CardReadersComboBox.Text;
                if (String.IsNullOrEmpty(cardReader))
                {
                    Utils.MessageBoxWarning("Выберите токен.");
                    return;
                }
                // The name dialog gets the same reader text. The label is refreshed only by a
                // later reader refresh or selection change.
                var form = new ChangeTokenNameForm(cardReader);
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                var msg = "Ошибка при смене названия токена: " + ex.GetAllErrorMessages();
                WriteLog(msg);
                Utils.MessageBoxError(msg);
            }
        }

        private void CertificatesGridView_PopupMenuShowing(object sender, DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventArgs e)
        {
            // The item is added only when the click is on a row, and only for requests waiting to
            // be issued or resumed. It is added fresh each time the menu opens.
            if (e.HitInfo.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.Row)
            {
                // The focused row is read rather than the hit row. A null means no row is focused,
                // and then no items are added.
                var row = CertificatesGridView.GetFocusedRow();
                if (row == null)
                {
                    return;
                }
                var certRow = (CertificateDto)row;

                if (certRow.CertificateClientStatus == CertificateClientStatuses.InProcess ||
                    certRow.CertificateClientStatus == CertificateClientStatuses.InProcessForResume)
                {
                    // The item calls the same handler as the ribbon's
                    // PushCertificateRequestButton, so both paths share the status checks.
                    e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Получить сертификат", new System.EventHandler(PushCertificateRequest_ItemClick)));
                }
                // The CA server's status of an issued certificate, beside the local check of the ribbon.
                if (certRow.CertificateClientStatus == CertificateClientStatuses.Valid)
                {
                    // The lambda drops the menu's sender and arguments.
                    // CheckIsCertificateValidFromServer reads the focused row again when clicked.
                    e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Проверить статус сертификата на сервере УЦ", (s, args) => CheckIsCertificateValidFromServer()));
                }

            }
        }

        /// <summary>
        /// Asks the server to move a pending request on. Depending on the answer it shows a
        /// warning, reloads an approved certificate, starts signing or shows a PDF.
        /// </summary>
        private async void PushCertificateRequest_ItemClick(object sender, EventArgs e)
        {
            try
            {
                var row = CertificatesGridView.GetFocusedRow();
                if (row == null)
                {
                    Utils.MessageBoxWarning("Выберите строку в списке сертификатов.");
                    return;
                }

                // The cast needs no check, since every bound row is a CertificateDto.
                var certificateDto = (CertificateDto)row;

                // Only InProcess and InProcessForResume requests go on. Other statuses are reported by their enum name.
                if (certificateDto.CertificateClientStatus != CertificateClientStatuses.InProcess &&
                    certificateDto.CertificateClientStatus != CertificateClientStatuses.InProcessForResume)
                {
                    Utils.MessageBoxWarning($"Запрос находится в категории \"{certificateDto.CertificateClientStatus}\".");
                    return;
                }

                // The server is asked by RequestId, which the grid shows as its request column.
                var resultDto = await RestUtils.PushCertificateRequest(certificateDto.RequestId);

                // A server warning stops processing, even when the result carries other data.
                if (!string.IsNullOrWhiteSpace(resultDto.WarningMessage))
                {
                    Utils.MessageBoxWarning(resultDto.WarningMessage);
                    return;
                }
                // An approved certificate is refocused by Id after the reload, not by RequestId.
                if (resultDto.IsCertificateApproved)
                {
                    // Approval ends the flow after the reload. No document is offered for signing
                    // in this case.
                    await LoadCertificates(certificateDto.Id);
                    return;
                }

                // The document type's DescriptionAttr text becomes the caption of whichever dialog
                // follows.
                string pdfDocumentName = resultDto.ReportsDocumentsType.DescriptionAttr();

                switch (resultDto.ReportsDocumentsType)
                {
                    // Signing this document uses the same confirmation step as a new request,
                    // CreateCertificateRequestPostSignedAction.
                    case ReportsDocumentsTypes.PKI_USER_WITH_REQ_1:

                        string[] certificateValidSerialNumbers = GetCertificatesValidSerialNumbers();

                        // The row's DTO is passed as the request, so the confirmation callback
                        // sends this row's RequestId with the signed PDF.
                        var form = new DocSigningForm(resultDto.ReportBody.ToArray(),
                           CreateCertificateRequestPostSignedAction,
                           pdfDocumentName,
                          new DocumentRegistryDto() { Title = resultDto.DocumentTitle, Code = resultDto.DocumentRegistryCode },
                          certificateDto, certificateValidSerialNumbers);

                        if (form.ShowDialog(this) == DialogResult.OK)
                        {
                            await LoadCertificates();
                            // resultDto.RequestId, as returned by the server, is used to find the
                            // row after the reload.
                            SetGridFocusedRow(CertificatesGridView, "RequestId", resultDto.RequestId);

                        }
                        break;
                    case ReportsDocumentsTypes.CertificateFromSR:
                        // For this type the report body is only shown for viewing. Nothing is
                        // signed and the list is not reloaded.
                        PreviewPdfDocumentForm pdfForm = new PreviewPdfDocumentForm(resultDto.ReportBody, pdfDocumentName);
                        pdfForm.ShowDialog();
                        break;
                    // Other document types get no follow-up.
                    default:
                        break;
                }



            }
            catch (Exception ex)
            {
                var msg = "Ошибка при обработке запроса на сертификат: " + ex.GetAllErrorMessages();
                WriteLog(msg);
                Utils.MessageBoxError(msg);
            }
        }

        private void PushCertificateRequestButton_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The handler reads neither sender nor args, so nulls are passed.
            PushCertificateRequest_ItemClick(null, null);
        }

        #region Designer

        /// <summary>
        /// Disposing the container also releases everything created with this.components: the log
        /// menu, style controller, both image lists and the grid popup menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control and wires the handlers above. The reader combo box
        /// forbids typing, and the grid is read-only, without auto columns, sorted by RequestId
        /// descending and without grouping or column moving. The status column's image combo maps
        /// the stored values 1, 4, 3, 5 and 2 to captions and to images 0 to 4. The lower split
        /// panel holding the log is fixed, at least 100 pixels high and collapsible. The form
        /// starts maximized and centered, with Load and Shown handlers attached.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            DevExpress.XtraEditors.BreadCrumbNode breadCrumbNode1 = new DevExpress.XtraEditors.BreadCrumbNode();
            this.ribbonControl1 = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.AboutButton = new DevExpress.XtraBars.BarButtonItem();
            this.СlearTextBarStaticItem = new DevExpress.XtraBars.BarStaticItem();
            this.ResumeCertificateButton = new DevExpress.XtraBars.BarButtonItem();
            this.PushCertificateRequestButton = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.CreateCertificateRequestButton = new DevExpress.XtraBars.BarButtonItem();
            this.CheckIssuedCertificatesButton = new DevExpress.XtraBars.BarButtonItem();
            this.WriteCertificateToSmartCardButton = new DevExpress.XtraBars.BarButtonItem();
            this.DisplayCertificateButton = new DevExpress.XtraBars.BarButtonItem();
            this.CheckIsCertificateValidButton = new DevExpress.XtraBars.BarButtonItem();
            this.RevokeCertificateButton = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.InstallRootCertificatesButton = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonPageGroup3 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.LogTextBox = new System.Windows.Forms.TextBox();
            this.LogPopupMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ClearLogPopupMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.styleController1 = new DevExpress.XtraEditors.StyleController(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.TokenNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.ChangeTokenNameButton = new DevExpress.XtraEditors.SimpleButton();
            this.ChangeTokenPinButton = new DevExpress.XtraEditors.SimpleButton();
            this.GetTokenSerialNumberButton = new DevExpress.XtraEditors.SimpleButton();
            this.ReadSmartCardCertificatesButton = new DevExpress.XtraEditors.SimpleButton();
            this.CardReadersComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.RefreshSmartCardReadersButton = new DevExpress.XtraEditors.SimpleButton();
            this.label4 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.CommonNameTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.EmailTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.TemplateNameTextBox = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.OrganizationTextBox = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.LocationTextBox = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.CountryTextBox = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.CertificatesGrid = new DevExpress.XtraGrid.GridControl();
            this.CertificatesGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.CertificateClientStatusColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemImageComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.CertificatesGridImageList = new System.Windows.Forms.ImageList(this.components);
            this.IsCertificateWrittenToSmartCardColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemImageComboBox4 = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.IsCertificateWrittenToSmartCardImageList = new System.Windows.Forms.ImageList(this.components);
            this.RequestIdColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.CommonNameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.CerialNumberColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NotBeforeColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.NotAfterColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SubjectColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PrivateKeyDeviceTypeNameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.PrivateKeyDeviceNameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.TokenSerialNumberColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.SubjectSubTypeNameGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemBreadCrumbEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemBreadCrumbEdit();
            this.repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.repositoryItemImageComboBox2 = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.repositoryItemImageComboBox3 = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.DeviceTypeIdLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.label7 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.InstallRootCertificateButton = new DevExpress.XtraBars.BarButtonItem();
            this.CerrtificaetsGridPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl1)).BeginInit();
            this.LogPopupMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.styleController1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CardReadersComboBox.Properties)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).BeginInit();
            this.splitContainerControl1.Panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).BeginInit();
            this.splitContainerControl1.Panel2.SuspendLayout();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CertificatesGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CertificatesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemBreadCrumbEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeviceTypeIdLookUpEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CerrtificaetsGridPopupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // ribbonControl1
            // 
            this.ribbonControl1.ExpandCollapseItem.Id = 0;
            this.ribbonControl1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbonControl1.ExpandCollapseItem,
            this.AboutButton,
            this.СlearTextBarStaticItem,
            this.ResumeCertificateButton,
            this.PushCertificateRequestButton});
            this.ribbonControl1.Location = new System.Drawing.Point(0, 0);
            this.ribbonControl1.MaxItemId = 17;
            this.ribbonControl1.Name = "ribbonControl1";
            this.ribbonControl1.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPage1});
            this.ribbonControl1.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonControl1.ShowExpandCollapseButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonControl1.ShowPageHeadersMode = DevExpress.XtraBars.Ribbon.ShowPageHeadersMode.Show;
            this.ribbonControl1.Size = new System.Drawing.Size(1252, 114);
            this.ribbonControl1.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Below;
            // 
            // AboutButton
            // 
            this.AboutButton.Caption = "О программе";
            this.AboutButton.Hint = "О программе";
            this.AboutButton.Id = 13;
            this.AboutButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("AboutButton.ImageOptions.Image")));
            this.AboutButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("AboutButton.ImageOptions.LargeImage")));
            this.AboutButton.Name = "AboutButton";
            this.AboutButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.AboutButton_ItemClick);
            // 
            // СlearTextBarStaticItem
            // 
            this.СlearTextBarStaticItem.Caption = "Очистить";
            this.СlearTextBarStaticItem.Id = 14;
            this.СlearTextBarStaticItem.Name = "СlearTextBarStaticItem";
            // 
            // ResumeCertificateButton
            // 
            this.ResumeCertificateButton.Caption = "Возобновить сертификат";
            this.ResumeCertificateButton.Id = 15;
            this.ResumeCertificateButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("ResumeCertificateButton.ImageOptions.Image")));
            this.ResumeCertificateButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("ResumeCertificateButton.ImageOptions.LargeImage")));
            this.ResumeCertificateButton.Name = "ResumeCertificateButton";
            this.ResumeCertificateButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ResumeCertificateButton_ItemClick);
            // 
            // PushCertificateRequestButton
            // 
            this.PushCertificateRequestButton.Caption = "Получить сертификат";
            this.PushCertificateRequestButton.Id = 16;
            this.PushCertificateRequestButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("PushCertificateRequestButton.ImageOptions.Image")));
            this.PushCertificateRequestButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("PushCertificateRequestButton.ImageOptions.LargeImage")));
            this.PushCertificateRequestButton.Name = "PushCertificateRequestButton";
            this.PushCertificateRequestButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.PushCertificateRequestButton_ItemClick);
            // 
            // ribbonPage1
            // 
            this.ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroup1,
            this.ribbonPageGroup2,
            this.ribbonPageGroup3});
            this.ribbonPage1.Name = "ribbonPage1";
            this.ribbonPage1.Text = "Главное";
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.ItemLinks.Add(this.CreateCertificateRequestButton);
            this.ribbonPageGroup1.ItemLinks.Add(this.CheckIssuedCertificatesButton);
            this.ribbonPageGroup1.ItemLinks.Add(this.WriteCertificateToSmartCardButton);
            this.ribbonPageGroup1.ItemLinks.Add(this.DisplayCertificateButton);
            this.ribbonPageGroup1.ItemLinks.Add(this.CheckIsCertificateValidButton);
            this.ribbonPageGroup1.ItemLinks.Add(this.RevokeCertificateButton);
            this.ribbonPageGroup1.ItemLinks.Add(this.ResumeCertificateButton);
            this.ribbonPageGroup1.ItemLinks.Add(this.PushCertificateRequestButton);
            this.ribbonPageGroup1.ItemsLayout = DevExpress.XtraBars.Ribbon.RibbonPageGroupItemsLayout.Flow;
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            this.ribbonPageGroup1.Text = "Мои сертификаты";
            // 
            // CreateCertificateRequestButton
            // 
            this.CreateCertificateRequestButton.Caption = "Cоздать запрос на сертификат";
            this.CreateCertificateRequestButton.Id = 2;
            this.CreateCertificateRequestButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("CreateCertificateRequestButton.ImageOptions.Image")));
            this.CreateCertificateRequestButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("CreateCertificateRequestButton.ImageOptions.LargeImage")));
            this.CreateCertificateRequestButton.Name = "CreateCertificateRequestButton";
            this.CreateCertificateRequestButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CreateCertificateRequestButton_ItemClick);
            // 
            // CheckIssuedCertificatesButton
            // 
            this.CheckIssuedCertificatesButton.Caption = "Обновить список";
            this.CheckIssuedCertificatesButton.Id = 3;
            this.CheckIssuedCertificatesButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("CheckIssuedCertificatesButton.ImageOptions.Image")));
            this.CheckIssuedCertificatesButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("CheckIssuedCertificatesButton.ImageOptions.LargeImage")));
            this.CheckIssuedCertificatesButton.Name = "CheckIssuedCertificatesButton";
            this.CheckIssuedCertificatesButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CheckIssuedCertificatesButton_ItemClick);
            // 
            // WriteCertificateToSmartCardButton
            // 
            this.WriteCertificateToSmartCardButton.Caption = "Записать сертификат на смарт-карту";
            this.WriteCertificateToSmartCardButton.Id = 11;
            this.WriteCertificateToSmartCardButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("WriteCertificateToSmartCardButton.ImageOptions.Image")));
            this.WriteCertificateToSmartCardButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("WriteCertificateToSmartCardButton.ImageOptions.LargeImage")));
            this.WriteCertificateToSmartCardButton.Name = "WriteCertificateToSmartCardButton";
            this.WriteCertificateToSmartCardButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.WriteCertificateToSmartCardButton_ItemClick);
            // 
            // DisplayCertificateButton
            // 
            this.DisplayCertificateButton.Caption = "Посмотреть сертификат";
            this.DisplayCertificateButton.Id = 12;
            this.DisplayCertificateButton.ImageOptions.Image = global::CAClient.Properties.Resources.Certificate_32x32;
            this.DisplayCertificateButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("DisplayCertificateButton.ImageOptions.LargeImage")));
            this.DisplayCertificateButton.Name = "DisplayCertificateButton";
            this.DisplayCertificateButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DisplayCertificateButton_ItemClick);
            // 
            // CheckIsCertificateValidButton
            // 
            this.CheckIsCertificateValidButton.Caption = "Проверить действительность сертификата";
            this.CheckIsCertificateValidButton.Id = 7;
            this.CheckIsCertificateValidButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("CheckIsCertificateValidButton.ImageOptions.Image")));
            this.CheckIsCertificateValidButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("CheckIsCertificateValidButton.ImageOptions.LargeImage")));
            this.CheckIsCertificateValidButton.Name = "CheckIsCertificateValidButton";
            this.CheckIsCertificateValidButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CheckIsCertificateValidButton_ItemClick);
            // 
            // RevokeCertificateButton
            // 
            this.RevokeCertificateButton.Caption = "Отозвать/приостановить сертификат";
            this.RevokeCertificateButton.Id = 8;
            this.RevokeCertificateButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RevokeCertificateButton.ImageOptions.Image")));
            this.RevokeCertificateButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("RevokeCertificateButton.ImageOptions.LargeImage")));
            this.RevokeCertificateButton.Name = "RevokeCertificateButton";
            this.RevokeCertificateButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.RevokeCertificateButton_ItemClick);
            // 
            // ribbonPageGroup2
            // 
            this.ribbonPageGroup2.ItemLinks.Add(this.InstallRootCertificatesButton);
            this.ribbonPageGroup2.Name = "ribbonPageGroup2";
            this.ribbonPageGroup2.Text = "Другие сертификаты";
            // 
            // InstallRootCertificatesButton
            // 
            this.InstallRootCertificatesButton.Caption = "Установить корневые сертификаты";
            this.InstallRootCertificatesButton.Id = 10;
            this.InstallRootCertificatesButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("InstallRootCertificatesButton.ImageOptions.Image")));
            this.InstallRootCertificatesButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("InstallRootCertificatesButton.ImageOptions.LargeImage")));
            this.InstallRootCertificatesButton.Name = "InstallRootCertificatesButton";
            this.InstallRootCertificatesButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.InstallRootCertificatesButton_ItemClick);
            // 
            // ribbonPageGroup3
            // 
            this.ribbonPageGroup3.ItemLinks.Add(this.AboutButton);
            this.ribbonPageGroup3.Name = "ribbonPageGroup3";
            // 
            // LogTextBox
            // 
            this.LogTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.LogTextBox.ContextMenuStrip = this.LogPopupMenu;
            this.LogTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LogTextBox.Location = new System.Drawing.Point(5, 18);
            this.LogTextBox.Multiline = true;
            this.LogTextBox.Name = "LogTextBox";
            this.LogTextBox.ReadOnly = true;
            this.LogTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.LogTextBox.Size = new System.Drawing.Size(1242, 77);
            this.LogTextBox.TabIndex = 16;
            // 
            // LogPopupMenu
            // 
            this.LogPopupMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ClearLogPopupMenuItem});
            this.LogPopupMenu.Name = "LogPopupMenu";
            this.LogPopupMenu.Size = new System.Drawing.Size(127, 26);
            this.LogPopupMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.LogPopupMenu_ItemClicked);
            // 
            // ClearLogPopupMenuItem
            // 
            this.ClearLogPopupMenuItem.Name = "ClearLogPopupMenuItem";
            this.ClearLogPopupMenuItem.Size = new System.Drawing.Size(126, 22);
            this.ClearLogPopupMenuItem.Text = "Очистить";
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "barButtonItem1";
            this.barButtonItem1.Id = 1;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.TokenNameLabel);
            this.panel1.Controls.Add(this.ChangeTokenNameButton);
            this.panel1.Controls.Add(this.ChangeTokenPinButton);
            this.panel1.Controls.Add(this.GetTokenSerialNumberButton);
            this.panel1.Controls.Add(this.ReadSmartCardCertificatesButton);
            this.panel1.Controls.Add(this.CardReadersComboBox);
            this.panel1.Controls.Add(this.RefreshSmartCardReadersButton);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 114);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1252, 49);
            this.panel1.TabIndex = 27;
            // 
            // TokenNameLabel
            // 
            this.TokenNameLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.TokenNameLabel.Appearance.ForeColor = System.Drawing.Color.ForestGreen;
            this.TokenNameLabel.Appearance.Options.UseFont = true;
            this.TokenNameLabel.Appearance.Options.UseForeColor = true;
            this.TokenNameLabel.Location = new System.Drawing.Point(197, 3);
            this.TokenNameLabel.Name = "TokenNameLabel";
            this.TokenNameLabel.Size = new System.Drawing.Size(15, 13);
            this.TokenNameLabel.TabIndex = 31;
            this.TokenNameLabel.Text = "     ";
            // 
            // ChangeTokenNameButton
            // 
            this.ChangeTokenNameButton.Location = new System.Drawing.Point(835, 18);
            this.ChangeTokenNameButton.Name = "ChangeTokenNameButton";
            this.ChangeTokenNameButton.Size = new System.Drawing.Size(136, 23);
            this.ChangeTokenNameButton.TabIndex = 30;
            this.ChangeTokenNameButton.Text = "Сменить имя карты";
            this.ChangeTokenNameButton.Visible = false;
            this.ChangeTokenNameButton.Click += new System.EventHandler(this.ChangeTokenNameButton_Click);
            // 
            // ChangeTokenPinButton
            // 
            this.ChangeTokenPinButton.Location = new System.Drawing.Point(693, 18);
            this.ChangeTokenPinButton.Name = "ChangeTokenPinButton";
            this.ChangeTokenPinButton.Size = new System.Drawing.Size(136, 23);
            this.ChangeTokenPinButton.TabIndex = 29;
            this.ChangeTokenPinButton.Text = "Сменить PIN-код карты";
            this.ChangeTokenPinButton.Click += new System.EventHandler(this.ChangeTokenPinButton_Click);
            // 
            // GetTokenSerialNumberButton
            // 
            this.GetTokenSerialNumberButton.Location = new System.Drawing.Point(485, 18);
            this.GetTokenSerialNumberButton.Name = "GetTokenSerialNumberButton";
            this.GetTokenSerialNumberButton.Size = new System.Drawing.Size(202, 23);
            this.GetTokenSerialNumberButton.TabIndex = 28;
            this.GetTokenSerialNumberButton.Text = "Получить серийный номер карты";
            this.GetTokenSerialNumberButton.Click += new System.EventHandler(this.GetTokenSerialNumberButton_Click);
            // 
            // ReadSmartCardCertificatesButton
            // 
            this.ReadSmartCardCertificatesButton.Location = new System.Drawing.Point(343, 18);
            this.ReadSmartCardCertificatesButton.Name = "ReadSmartCardCertificatesButton";
            this.ReadSmartCardCertificatesButton.Size = new System.Drawing.Size(136, 23);
            this.ReadSmartCardCertificatesButton.TabIndex = 27;
            this.ReadSmartCardCertificatesButton.Text = "Перечитать смарт-карту";
            this.ReadSmartCardCertificatesButton.Click += new System.EventHandler(this.ReadSmartCardCertificatesButton_Click);
            // 
            // CardReadersComboBox
            // 
            this.CardReadersComboBox.Location = new System.Drawing.Point(4, 20);
            this.CardReadersComboBox.MenuManager = this.ribbonControl1;
            this.CardReadersComboBox.Name = "CardReadersComboBox";
            this.CardReadersComboBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.CardReadersComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.CardReadersComboBox.Size = new System.Drawing.Size(306, 20);
            this.CardReadersComboBox.TabIndex = 26;
            this.CardReadersComboBox.SelectedIndexChanged += new System.EventHandler(this.CardReadersComboBox_SelectedIndexChanged);
            // 
            // RefreshSmartCardReadersButton
            // 
            this.RefreshSmartCardReadersButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("RefreshSmartCardReadersButton.ImageOptions.Image")));
            this.RefreshSmartCardReadersButton.Location = new System.Drawing.Point(311, 18);
            this.RefreshSmartCardReadersButton.Name = "RefreshSmartCardReadersButton";
            this.RefreshSmartCardReadersButton.Size = new System.Drawing.Size(26, 22);
            this.RefreshSmartCardReadersButton.TabIndex = 25;
            this.RefreshSmartCardReadersButton.Click += new System.EventHandler(this.RefreshSmartCardReadersButton_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(3, 3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(188, 13);
            this.label4.TabIndex = 24;
            this.label4.Text = "Подключенные  смарт-карты:";
            // 
            // Label2
            // 
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(10, 68);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(67, 13);
            this.Label2.TabIndex = 9;
            this.Label2.Text = "Общее имя:";
            // 
            // CommonNameTextBox
            // 
            this.CommonNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.CommonNameTextBox.Location = new System.Drawing.Point(84, 65);
            this.CommonNameTextBox.Name = "CommonNameTextBox";
            this.CommonNameTextBox.Size = new System.Drawing.Size(320, 21);
            this.CommonNameTextBox.TabIndex = 10;
            this.CommonNameTextBox.Text = "Иванов Пётр Сергеевич";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 106);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Email:";
            // 
            // EmailTextBox
            // 
            this.EmailTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.EmailTextBox.Location = new System.Drawing.Point(84, 103);
            this.EmailTextBox.Name = "EmailTextBox";
            this.EmailTextBox.Size = new System.Drawing.Size(320, 21);
            this.EmailTextBox.TabIndex = 12;
            this.EmailTextBox.Text = "user@mail.example";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Шаблон:";
            // 
            // TemplateNameTextBox
            // 
            this.TemplateNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.TemplateNameTextBox.Enabled = false;
            this.TemplateNameTextBox.Location = new System.Drawing.Point(80, 19);
            this.TemplateNameTextBox.Name = "TemplateNameTextBox";
            this.TemplateNameTextBox.Size = new System.Drawing.Size(190, 21);
            this.TemplateNameTextBox.TabIndex = 10;
            this.TemplateNameTextBox.Text = "PKI_USER_WITH_REQ";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(10, 142);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(77, 13);
            this.label8.TabIndex = 13;
            this.label8.Text = "Организация:";
            // 
            // OrganizationTextBox
            // 
            this.OrganizationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.OrganizationTextBox.Location = new System.Drawing.Point(84, 139);
            this.OrganizationTextBox.Name = "OrganizationTextBox";
            this.OrganizationTextBox.Size = new System.Drawing.Size(320, 21);
            this.OrganizationTextBox.TabIndex = 14;
            this.OrganizationTextBox.Text = "Рога и копыта";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(655, 68);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(42, 13);
            this.label9.TabIndex = 15;
            this.label9.Text = "Город:";
            // 
            // LocationTextBox
            // 
            this.LocationTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.LocationTextBox.Location = new System.Drawing.Point(701, 65);
            this.LocationTextBox.Name = "LocationTextBox";
            this.LocationTextBox.Size = new System.Drawing.Size(320, 21);
            this.LocationTextBox.TabIndex = 16;
            this.LocationTextBox.Text = "Тирасполь";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(655, 106);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(48, 13);
            this.label10.TabIndex = 17;
            this.label10.Text = "Страна:";
            // 
            // CountryTextBox
            // 
            this.CountryTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.CountryTextBox.Location = new System.Drawing.Point(701, 103);
            this.CountryTextBox.Name = "CountryTextBox";
            this.CountryTextBox.Size = new System.Drawing.Size(320, 21);
            this.CountryTextBox.TabIndex = 18;
            this.CountryTextBox.Text = "MD";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.CountryTextBox);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.LocationTextBox);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.OrganizationTextBox);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.TemplateNameTextBox);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.EmailTextBox);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.CommonNameTextBox);
            this.groupBox1.Controls.Add(this.Label2);
            this.groupBox1.Location = new System.Drawing.Point(0, 194);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1227, 63);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = " Данные клиента ";
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.FixedPanel = DevExpress.XtraEditors.SplitFixedPanel.Panel2;
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 163);
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Controls.Add(this.CertificatesGrid);
            this.splitContainerControl1.Panel1.Controls.Add(this.label7);
            this.splitContainerControl1.Panel1.Padding = new System.Windows.Forms.Padding(5);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Controls.Add(this.LogTextBox);
            this.splitContainerControl1.Panel2.Controls.Add(this.label5);
            this.splitContainerControl1.Panel2.MinSize = 100;
            this.splitContainerControl1.Panel2.Padding = new System.Windows.Forms.Padding(5);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(1252, 630);
            this.splitContainerControl1.TabIndex = 32;
            // 
            // CertificatesGrid
            // 
            this.CertificatesGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CertificatesGrid.Location = new System.Drawing.Point(5, 18);
            this.CertificatesGrid.MainView = this.CertificatesGridView;
            this.CertificatesGrid.MenuManager = this.ribbonControl1;
            this.CertificatesGrid.Name = "CertificatesGrid";
            this.CertificatesGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemImageComboBox1,
            this.repositoryItemBreadCrumbEdit1,
            this.repositoryItemPictureEdit1,
            this.repositoryItemImageComboBox2,
            this.repositoryItemImageComboBox3,
            this.repositoryItemImageComboBox4,
            this.repositoryItemComboBox1,
            this.DeviceTypeIdLookUpEdit});
            this.CertificatesGrid.Size = new System.Drawing.Size(1242, 501);
            this.CertificatesGrid.TabIndex = 32;
            this.CertificatesGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.CertificatesGridView});
            // 
            // CertificatesGridView
            // 
            this.CertificatesGridView.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.CertificatesGridView.Appearance.HeaderPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.CertificatesGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.CertificateClientStatusColumn,
            this.IsCertificateWrittenToSmartCardColumn,
            this.RequestIdColumn,
            this.CommonNameColumn,
            this.CerialNumberColumn,
            this.NotBeforeColumn,
            this.NotAfterColumn,
            this.SubjectColumn,
            this.PrivateKeyDeviceTypeNameColumn,
            this.PrivateKeyDeviceNameColumn,
            this.TokenSerialNumberColumn,
            this.SubjectSubTypeNameGridColumn});
            this.CertificatesGridView.GridControl = this.CertificatesGrid;
            this.CertificatesGridView.Name = "CertificatesGridView";
            this.CertificatesGridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.CertificatesGridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.CertificatesGridView.OptionsBehavior.AllowFixedGroups = DevExpress.Utils.DefaultBoolean.False;
            this.CertificatesGridView.OptionsBehavior.AutoPopulateColumns = false;
            this.CertificatesGridView.OptionsBehavior.Editable = false;
            this.CertificatesGridView.OptionsCustomization.AllowColumnMoving = false;
            this.CertificatesGridView.OptionsCustomization.AllowGroup = false;
            this.CertificatesGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.CertificatesGridView.OptionsView.ShowGroupPanel = false;
            this.CertificatesGridView.OptionsView.ShowIndicator = false;
            this.CertificatesGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.RequestIdColumn, DevExpress.Data.ColumnSortOrder.Descending)});
            this.CertificatesGridView.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.CertificatesGridView_PopupMenuShowing);
            this.CertificatesGridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.CertificatesGridView_FocusedRowChanged);
            this.CertificatesGridView.DoubleClick += new System.EventHandler(this.CertificatesGridView_DoubleClick);
            // 
            // CertificateClientStatusColumn
            // 
            this.CertificateClientStatusColumn.Caption = "Статус";
            this.CertificateClientStatusColumn.ColumnEdit = this.repositoryItemImageComboBox1;
            this.CertificateClientStatusColumn.FieldName = "CertificateClientStatusInt";
            this.CertificateClientStatusColumn.Name = "CertificateClientStatusColumn";
            this.CertificateClientStatusColumn.OptionsColumn.AllowSize = false;
            this.CertificateClientStatusColumn.Visible = true;
            this.CertificateClientStatusColumn.VisibleIndex = 0;
            this.CertificateClientStatusColumn.Width = 101;
            // 
            // repositoryItemImageComboBox1
            // 
            this.repositoryItemImageComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemImageComboBox1.GlyphAlignment = DevExpress.Utils.HorzAlignment.Default;
            this.repositoryItemImageComboBox1.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Запрос", 1, 0),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Сертификат выдан", 4, 1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Сертификат отозван", 3, 2),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Сертификат приостановлен", 5, 3),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Запрос отклонен", 2, 4)});
            this.repositoryItemImageComboBox1.Name = "repositoryItemImageComboBox1";
            this.repositoryItemImageComboBox1.SmallImages = this.CertificatesGridImageList;
            // 
            // CertificatesGridImageList
            // 
            this.CertificatesGridImageList.Images.AddStrip(global::CAClient.Properties.Resources.CertificatesGridImages);
            this.CertificatesGridImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.CertificatesGridImageList.Images.SetKeyName(0, "email_go.png");
            this.CertificatesGridImageList.Images.SetKeyName(1, "key.png");
            this.CertificatesGridImageList.Images.SetKeyName(2, "088.png");
            this.CertificatesGridImageList.Images.SetKeyName(3, "pause.png");
            this.CertificatesGridImageList.Images.SetKeyName(4, "cancel.bmp");
            // 
            // IsCertificateWrittenToSmartCardColumn
            // 
            this.IsCertificateWrittenToSmartCardColumn.Caption = "На карте";
            this.IsCertificateWrittenToSmartCardColumn.ColumnEdit = this.repositoryItemImageComboBox4;
            this.IsCertificateWrittenToSmartCardColumn.FieldName = "IsCertificateWrittenToSmartCard";
            this.IsCertificateWrittenToSmartCardColumn.Name = "IsCertificateWrittenToSmartCardColumn";
            this.IsCertificateWrittenToSmartCardColumn.ToolTip = "Записан на смарт-карту";
            this.IsCertificateWrittenToSmartCardColumn.Visible = true;
            this.IsCertificateWrittenToSmartCardColumn.VisibleIndex = 1;
            this.IsCertificateWrittenToSmartCardColumn.Width = 54;
            // 
            // repositoryItemImageComboBox4
            // 
            this.repositoryItemImageComboBox4.AutoHeight = false;
            this.repositoryItemImageComboBox4.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemImageComboBox4.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemImageComboBox4.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", false, -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", true, 0)});
            this.repositoryItemImageComboBox4.Name = "repositoryItemImageComboBox4";
            this.repositoryItemImageComboBox4.SmallImages = this.IsCertificateWrittenToSmartCardImageList;
            // 
            // IsCertificateWrittenToSmartCardImageList
            // 
            this.IsCertificateWrittenToSmartCardImageList.Images.AddStrip(global::CAClient.Properties.Resources.IsCertificateWrittenToSmartCardImages);
            this.IsCertificateWrittenToSmartCardImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.IsCertificateWrittenToSmartCardImageList.Images.SetKeyName(0, "save.bmp");
            // 
            // RequestIdColumn
            // 
            this.RequestIdColumn.AppearanceCell.Options.UseTextOptions = true;
            this.RequestIdColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.RequestIdColumn.Caption = "ИД запроса";
            this.RequestIdColumn.FieldName = "RequestId";
            this.RequestIdColumn.Name = "RequestIdColumn";
            this.RequestIdColumn.Visible = true;
            this.RequestIdColumn.VisibleIndex = 2;
            this.RequestIdColumn.Width = 48;
            // 
            // CommonNameColumn
            // 
            this.CommonNameColumn.Caption = "Кому выдан";
            this.CommonNameColumn.FieldName = "CommonName";
            this.CommonNameColumn.Name = "CommonNameColumn";
            this.CommonNameColumn.Visible = true;
            this.CommonNameColumn.VisibleIndex = 3;
            this.CommonNameColumn.Width = 219;
            // 
            // CerialNumberColumn
            // 
            this.CerialNumberColumn.Caption = "Серийный номер";
            this.CerialNumberColumn.FieldName = "SerialNumber";
            this.CerialNumberColumn.Name = "CerialNumberColumn";
            this.CerialNumberColumn.Visible = true;
            this.CerialNumberColumn.VisibleIndex = 4;
            this.CerialNumberColumn.Width = 98;
            // 
            // NotBeforeColumn
            // 
            this.NotBeforeColumn.AppearanceCell.Options.UseTextOptions = true;
            this.NotBeforeColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.NotBeforeColumn.Caption = "Начало действия";
            this.NotBeforeColumn.FieldName = "NotBefore";
            this.NotBeforeColumn.Name = "NotBeforeColumn";
            this.NotBeforeColumn.Visible = true;
            this.NotBeforeColumn.VisibleIndex = 5;
            this.NotBeforeColumn.Width = 65;
            // 
            // NotAfterColumn
            // 
            this.NotAfterColumn.AppearanceCell.Options.UseTextOptions = true;
            this.NotAfterColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.NotAfterColumn.Caption = "Окончание действия";
            this.NotAfterColumn.FieldName = "NotAfter";
            this.NotAfterColumn.Name = "NotAfterColumn";
            this.NotAfterColumn.Visible = true;
            this.NotAfterColumn.VisibleIndex = 6;
            this.NotAfterColumn.Width = 65;
            // 
            // SubjectColumn
            // 
            this.SubjectColumn.Caption = "Субъект";
            this.SubjectColumn.FieldName = "SubjectDN";
            this.SubjectColumn.Name = "SubjectColumn";
            this.SubjectColumn.Visible = true;
            this.SubjectColumn.VisibleIndex = 7;
            this.SubjectColumn.Width = 194;
            // 
            // PrivateKeyDeviceTypeNameColumn
            // 
            this.PrivateKeyDeviceTypeNameColumn.Caption = "Тип устройства";
            this.PrivateKeyDeviceTypeNameColumn.FieldName = "PrivateKeyDeviceTypeName";
            this.PrivateKeyDeviceTypeNameColumn.Name = "PrivateKeyDeviceTypeNameColumn";
            this.PrivateKeyDeviceTypeNameColumn.Visible = true;
            this.PrivateKeyDeviceTypeNameColumn.VisibleIndex = 8;
            this.PrivateKeyDeviceTypeNameColumn.Width = 127;
            // 
            // PrivateKeyDeviceNameColumn
            // 
            this.PrivateKeyDeviceNameColumn.Caption = "Наименование устройства";
            this.PrivateKeyDeviceNameColumn.FieldName = "PrivateKeyDeviceName";
            this.PrivateKeyDeviceNameColumn.Name = "PrivateKeyDeviceNameColumn";
            this.PrivateKeyDeviceNameColumn.Visible = true;
            this.PrivateKeyDeviceNameColumn.VisibleIndex = 9;
            this.PrivateKeyDeviceNameColumn.Width = 137;
            // 
            // TokenSerialNumberColumn
            // 
            this.TokenSerialNumberColumn.Caption = "Серийный номер токена";
            this.TokenSerialNumberColumn.FieldName = "TokenSerialNumber";
            this.TokenSerialNumberColumn.Name = "TokenSerialNumberColumn";
            this.TokenSerialNumberColumn.Visible = true;
            this.TokenSerialNumberColumn.VisibleIndex = 10;
            this.TokenSerialNumberColumn.Width = 132;
            // 
            // SubjectSubTypeNameGridColumn
            // 
            this.SubjectSubTypeNameGridColumn.Caption = "Специальный";
            this.SubjectSubTypeNameGridColumn.FieldName = "SubjectSubTypeName";
            this.SubjectSubTypeNameGridColumn.Name = "SubjectSubTypeNameGridColumn";
            this.SubjectSubTypeNameGridColumn.Visible = true;
            this.SubjectSubTypeNameGridColumn.VisibleIndex = 11;
            // 
            // repositoryItemBreadCrumbEdit1
            // 
            this.repositoryItemBreadCrumbEdit1.AutoHeight = false;
            this.repositoryItemBreadCrumbEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemBreadCrumbEdit1.Name = "repositoryItemBreadCrumbEdit1";
            breadCrumbNode1.Caption = "string";
            breadCrumbNode1.Value = "string";
            this.repositoryItemBreadCrumbEdit1.Nodes.AddRange(new DevExpress.XtraEditors.BreadCrumbNode[] {
            breadCrumbNode1});
            // 
            // repositoryItemPictureEdit1
            // 
            this.repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            // 
            // repositoryItemImageComboBox2
            // 
            this.repositoryItemImageComboBox2.AutoHeight = false;
            this.repositoryItemImageComboBox2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemImageComboBox2.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Запрос", false, -1),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Сертификат", true, -1)});
            this.repositoryItemImageComboBox2.Name = "repositoryItemImageComboBox2";
            // 
            // repositoryItemImageComboBox3
            // 
            this.repositoryItemImageComboBox3.AutoHeight = false;
            this.repositoryItemImageComboBox3.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemImageComboBox3.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("Отозван", 3, -1)});
            this.repositoryItemImageComboBox3.Name = "repositoryItemImageComboBox3";
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // DeviceTypeIdLookUpEdit
            // 
            this.DeviceTypeIdLookUpEdit.AutoHeight = false;
            this.DeviceTypeIdLookUpEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.DeviceTypeIdLookUpEdit.DisplayMember = "Name";
            this.DeviceTypeIdLookUpEdit.KeyMember = "Id";
            this.DeviceTypeIdLookUpEdit.Name = "DeviceTypeIdLookUpEdit";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Dock = System.Windows.Forms.DockStyle.Top;
            this.label7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.label7.Location = new System.Drawing.Point(5, 5);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(171, 13);
            this.label7.TabIndex = 27;
            this.label7.Text = "Сертификаты смарт-карты:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = System.Windows.Forms.DockStyle.Top;
            this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(5, 5);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(31, 13);
            this.label5.TabIndex = 15;
            this.label5.Text = "Лог:";
            // 
            // InstallRootCertificateButton
            // 
            this.InstallRootCertificateButton.Caption = "Установить корневые сертификаты";
            this.InstallRootCertificateButton.Id = 4;
            this.InstallRootCertificateButton.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("InstallRootCertificateButton.ImageOptions.Image")));
            this.InstallRootCertificateButton.ImageOptions.LargeImage = ((System.Drawing.Image)(resources.GetObject("InstallRootCertificateButton.ImageOptions.LargeImage")));
            this.InstallRootCertificateButton.Name = "InstallRootCertificateButton";
            this.InstallRootCertificateButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.InstallRootCertificateButton_ItemClick);
            // 
            // CerrtificaetsGridPopupMenu
            // 
            this.CerrtificaetsGridPopupMenu.ItemLinks.Add(this.PushCertificateRequestButton);
            this.CerrtificaetsGridPopupMenu.Name = "CerrtificaetsGridPopupMenu";
            this.CerrtificaetsGridPopupMenu.Ribbon = this.ribbonControl1;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1252, 793);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ribbonControl1);
            this.Controls.Add(this.groupBox1);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Keyvora: Управление ключами";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl1)).EndInit();
            this.LogPopupMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.styleController1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.CardReadersComboBox.Properties)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel1)).EndInit();
            this.splitContainerControl1.Panel1.ResumeLayout(false);
            this.splitContainerControl1.Panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1.Panel2)).EndInit();
            this.splitContainerControl1.Panel2.ResumeLayout(false);
            this.splitContainerControl1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.CertificatesGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CertificatesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemBreadCrumbEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DeviceTypeIdLookUpEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CerrtificaetsGridPopupMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
