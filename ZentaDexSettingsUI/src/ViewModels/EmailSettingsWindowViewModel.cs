/*
 * View model for a dialog that edits an email notification: sender name and address, subject,
 * body, attachment options and the To, Cc and Bcc recipients. The constructor works on the result
 * of Clone on the passed settings and on each passed recipient, and fills blank sender fields from
 * the given defaults. All recipients live in one flat list, EmailRecipients. SetupRecipients
 * rebuilds the three bound collections from it after every add, edit or delete. OnOK sets OK and
 * closes only after Validate passes; OnCancel closes without setting OK.
 */
using ReactiveUI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Support;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using Vigil.Avalonia;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class EmailSettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Wraps one recipient for list binding. Mail is the same object held in EmailRecipients,
        /// so edit and delete through a selected item act on that entry in the flat list.
        /// </summary>
        public class RecipientItem
        {
            public VigilEmailRecipient Mail { get; set; } = new VigilEmailRecipient();
        }

        public VigilEmailSettings Settings { get; private set; }

        /// <summary>
        /// The only store of recipients of all three types. The three observable collections are
        /// views rebuilt from it, so changes must go here and then through SetupRecipients.
        /// </summary>
        public List<VigilEmailRecipient> EmailRecipients { get; } = new List<VigilEmailRecipient>();

        private readonly ObservableCollection<RecipientItem> recipientItems = new ObservableCollection<RecipientItem>();
        private readonly ObservableCollection<RecipientItem> ccRecipientItems = new ObservableCollection<RecipientItem>();
        private readonly ObservableCollection<RecipientItem> bccRecipientItems = new ObservableCollection<RecipientItem>();

        private RecipientItem? selectedRecipientItem;
        private RecipientItem? selectedCCRecipientItem;
        private RecipientItem? selectedBCCRecipientItem;
        /// <summary>
        /// These three values are stamped onto every recipient created in EditMail; they are not
        /// applied to recipients passed to the constructor.
        /// </summary>
        private readonly EnumEmailNotificationType notificationType;
        private readonly int cameraOrInput;
        private readonly int vaRuleID;
        private readonly string defaultFromName;
        private readonly string defaultFromAddress;
        private readonly bool showAttachmentSettings;

        public EmailSettingsWindowViewModel(VigilEmailSettings settings, List<VigilEmailRecipient>? emailRecipients, EnumEmailNotificationType notificationType, int cameraOrInput, int vaRuleID, string defaultFromName, string defaultFromAddress, bool showAttachmentSettings)
        {
            // A null settings argument yields a fresh VigilEmailSettings, so Settings is never
            // null after construction.
            Settings = settings?.Clone() ?? new VigilEmailSettings();
            this.notificationType = notificationType;
            this.cameraOrInput = cameraOrInput;
            this.vaRuleID = vaRuleID;
            this.defaultFromName = defaultFromName;
            this.defaultFromAddress = defaultFromAddress;
            this.showAttachmentSettings = showAttachmentSettings;

            // Blank or whitespace sender fields are replaced by the defaults, so the dialog opens
            // with values already filled in.
            if (string.IsNullOrWhiteSpace(Settings.FromName))
                Settings.FromName = defaultFromName;
            if (string.IsNullOrWhiteSpace(Settings.FromAddress))
                Settings.FromAddress = defaultFromAddress;

            if (emailRecipients != null)
            {
                foreach (var recipient in emailRecipients)
                {
                    EmailRecipients.Add(recipient.Clone());
                }
            }

            // Must run after EmailRecipients is filled, otherwise the three lists start empty.
            SetupRecipients();
        }

        /// <summary>
        /// Clears and refills each list with new wrapper objects, filtered by RecipientType. A
        /// recipient whose type is not To, Cc or Bcc appears in none of them.
        /// </summary>
        private void SetupRecipients()
        {
            recipientItems.Clear();
            foreach (var item in EmailRecipients.Where(n => n.RecipientType == EnumEmailRecipientType.To))
            {
                recipientItems.Add(new RecipientItem
                {
                    Mail = item
                });
            }
            ccRecipientItems.Clear();
            foreach (var item in EmailRecipients.Where(n => n.RecipientType == EnumEmailRecipientType.Cc))
            {
                ccRecipientItems.Add(new RecipientItem
                {
                    Mail = item
                });
            }
            bccRecipientItems.Clear();
            foreach (var item in EmailRecipients.Where(n => n.RecipientType == EnumEmailRecipientType.Bcc))
            {
                bccRecipientItems.Add(new RecipientItem
                {
                    Mail = item
                });
            }
        }

        /// <summary>
        /// Shared by add (originalMail null, empty prompt) and edit (prompt prefilled with the
        /// current address). It is async void, so callers return before the dialog closes. On
        /// Cancel nothing changes.
        /// </summary>
        private async void EditMail(VigilEmailRecipient? originalMail, EnumEmailRecipientType recipientType)
        {
            var context = new EmailAddressWindowViewModel(originalMail?.Address ?? "");
            await ShowDialog(context);
            if (context.OK)
            {
                if (originalMail != null)
                    EmailRecipients.Remove(originalMail);

                var existingRecip = EmailRecipients.SingleOrDefault(n => n.Address == context.Address && n.RecipientType == recipientType);
                if (existingRecip != null)
                    EmailRecipients.Remove(existingRecip);

                // A new object replaces the original, so only the properties set here are carried
                // over; any other recipient property takes its default. cameraOrInput goes to
                // DIOInput for DIOInput notifications and to Camera otherwise, with the other set
                // to -1. For example, DIOInput with cameraOrInput 3 gives Camera -1 and DIOInput
                // 3. VARule is set only for VideoAnalytics.
                EmailRecipients.Add(new VigilEmailRecipient
                {
                    NotificationType = notificationType,
                    Camera = (notificationType == EnumEmailNotificationType.DIOInput ? -1 : cameraOrInput),
                    DIOInput = (notificationType == EnumEmailNotificationType.DIOInput ? cameraOrInput : -1),
                    VARule = (notificationType == EnumEmailNotificationType.VideoAnalytics ? vaRuleID : -1),
                    RecipientType = recipientType,
                    Address = context.Address
                });
                SetupRecipients();
            }
        }

        /// <summary>
        /// A null mail, meaning nothing is selected, does nothing.
        /// </summary>
        private void DeleteMail(VigilEmailRecipient? mail)
        {
            if (mail != null)
            {
                EmailRecipients.Remove(mail);
                SetupRecipients();
            }
        }

        /// <summary>
        /// Checks run in order and the first failure returns false. A missing name or a bad address
        /// only warns. An empty subject, an empty body or no enabled recipients asks Yes/No, and No
        /// cancels.
        /// </summary>
        private async Task<bool> Validate()
        {
            FromName = FromName.Trim();
            if (string.IsNullOrEmpty(FromName))
                FromName = defaultFromName;
            // The pass-through setters raise no change notification, so the trimmed or defaulted
            // value is pushed to the view explicitly.
            RefreshUI(nameof(FromName));

            FromAddress = FromAddress.Trim();
            if (string.IsNullOrEmpty(FromAddress))
                FromAddress = defaultFromAddress;
            RefreshUI(nameof(FromAddress));

            // This can still be blank only if defaultFromName is blank too.
            if (string.IsNullOrWhiteSpace(FromName))
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_VALUE_FROM_NAME", "Please enter a value for From Name."), icon: VigilMessageBox.Icon.Warning);
                return false;
            }

            var emailParts = FromAddress.IndexOf('@');
            var emailPartsDomain = FromAddress.LastIndexOf('.');
            if (emailParts <= 0 || emailPartsDomain <= emailParts || FromAddress.EndsWith('.') || FromAddress.IndexOf(';') >= 0)
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_VALID_FROM_ADDRESS", "Please enter a valid value for From Address."), icon: VigilMessageBox.Icon.Warning);
                return false;
            }

            if (string.IsNullOrWhiteSpace(Subject))
            {
                if (await Prompt(VigilLocalization.GetString("IDS_SUBJECT_EMPTY_CONTINUE", "Subject is empty. Continue anyway?"), icon: VigilMessageBox.Icon.Warning, buttons: VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.No)
                    return false;
            }

            if (string.IsNullOrWhiteSpace(Body))
            {
                if (await Prompt(VigilLocalization.GetString("IDS_BODY_EMPTY_CONTINUE", "Email body is empty. Continue anyway?"), icon: VigilMessageBox.Icon.Warning, buttons: VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.No)
                    return false;
            }

            // Any is false on an empty list, so this also asks when there are no recipients at
            // all.
            if (!EmailRecipients.Any(m => m.Enabled))
            {
                if (await Prompt(VigilLocalization.GetString("IDS_NO_ENABLED_EMAIL_CONTINUE", "There are no enabled email recipients. Continue anyway?"), icon: VigilMessageBox.Icon.Warning, buttons: VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.No)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// With no selection in the To list this does nothing. The Cc and Bcc variants below follow
        /// the same pattern.
        /// </summary>
        public void EditSelectedToRecipient()
        {
            if (selectedRecipientItem != null)
                EditMail(selectedRecipientItem.Mail, EnumEmailRecipientType.To);
        }

        public void EditSelectedCCRecipient()
        {
            if (selectedCCRecipientItem != null)
                EditMail(selectedCCRecipientItem.Mail, EnumEmailRecipientType.Cc);
        }

        public void EditSelectedBCCRecipient()
        {
            if (selectedBCCRecipientItem != null)
                EditMail(selectedBCCRecipientItem.Mail, EnumEmailRecipientType.Bcc);
        }

        /// <summary>
        /// These properties read and write Settings directly and raise no change notification. Code
        /// that changes them must call RefreshUI itself, as Validate does.
        /// </summary>
        public string FromName
        {
            get => Settings.FromName;
            set { Settings.FromName = value; }
        }

        public string FromAddress
        {
            get => Settings.FromAddress;
            set { Settings.FromAddress = value; }
        }

        public string Subject
        {
            get => Settings.Subject;
            set { Settings.Subject = value; }
        }

        public string Body
        {
            get => Settings.Body;
            set { Settings.Body = value; }
        }

        /// <summary>
        /// Fixed at construction; nothing changes it later.
        /// </summary>
        public bool AttachmentSettingsAvailable => showAttachmentSettings;

        public bool AttachStillShot
        {
            get => Settings.AttachStillShot;
            set { Settings.AttachStillShot = value; }
        }

        /// <summary>
        /// Unlike the other pass-through properties, its setter raises a change notification.
        /// </summary>
        public bool AttachPreAlarmVideo
        {
            get => Settings.AttachPreAlarmVideo;
            set { Settings.AttachPreAlarmVideo = value; RefreshUI(nameof(AttachPreAlarmVideo)); }
        }

        public int PreAlarmTime
        {
            get => Settings.PreAlarmTime;
            set { Settings.PreAlarmTime = value; }
        }

        public ObservableCollection<RecipientItem> RecipientItems => recipientItems;
        public ObservableCollection<RecipientItem> CCRecipientItems => ccRecipientItems;
        public ObservableCollection<RecipientItem> BCCRecipientItems => bccRecipientItems;

        /// <summary>
        /// RecipientSelected is computed and has no setter, so each selection setter refreshes its
        /// flag as well.
        /// </summary>
        public RecipientItem? SelectedRecipientItem
        {
            get => selectedRecipientItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedRecipientItem, value);
                RefreshUI(nameof(RecipientSelected));
            }
        }

        public RecipientItem? SelectedCCRecipientItem
        {
            get => selectedCCRecipientItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedCCRecipientItem, value);
                RefreshUI(nameof(CCRecipientSelected));
            }
        }

        public RecipientItem? SelectedBCCRecipientItem
        {
            get => selectedBCCRecipientItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedBCCRecipientItem, value);
                RefreshUI(nameof(BCCRecipientSelected));
            }
        }

        /// <summary>
        /// True while the matching list has a selection.
        /// </summary>
        public bool RecipientSelected => selectedRecipientItem != null;
        public bool CCRecipientSelected => selectedCCRecipientItem != null;
        public bool BCCRecipientSelected => selectedBCCRecipientItem != null;

        /// <summary>
        /// The add handlers pass null to EditMail to create a new recipient of the given type. The
        /// edit and delete handlers act on the current selection of their list.
        /// </summary>
        public void OnAdd() => EditMail(null, EnumEmailRecipientType.To);
        public void OnAddCC() => EditMail(null, EnumEmailRecipientType.Cc);
        public void OnAddBCC() => EditMail(null, EnumEmailRecipientType.Bcc);
        public void OnEdit() => EditSelectedToRecipient();
        public void OnEditCC() => EditSelectedCCRecipient();
        public void OnEditBCC() => EditSelectedBCCRecipient();
        public void OnDelete() => DeleteMail(selectedRecipientItem?.Mail);
        public void OnDeleteCC() => DeleteMail(selectedCCRecipientItem?.Mail);
        public void OnDeleteBCC() => DeleteMail(selectedBCCRecipientItem?.Mail);

        /// <summary>
        /// async void: Validate may show several prompts, and OK is set and Close is called only
        /// when it returns true.
        /// </summary>
        public async void OnOK()
        {
            if (await Validate())
            {
                OK = true;
                Close();
            }
        }

        /// <summary>
        /// Closes without setting OK.
        /// </summary>
        public void OnCancel() => Close();
    }
}
