// Stand-in for the alert and action sheet dialogs of Xamarin.Forms.Platform.Android: a dialog a page asks
// for is kept as shown until the user (the launcher) or a test answers it, from a queue of answers, a
// callback, or one at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public enum AlertKind
    {
        Alert,
        ActionSheet,
    }

    /// <summary>
    /// A dialog shown to the user.
    /// </summary>
    public sealed class AlertRequest
    {
        private readonly Action<string> _complete;

        internal AlertRequest(AlertKind kind, string title, string message, IReadOnlyList<string> buttons, Action<string> complete)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons;
            _complete = complete;
        }

        public AlertKind Kind { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>
        /// The buttons as shown: for an alert the accept button (if any), then the cancel one; for an
        /// action sheet its buttons, then destruction and cancel (if any).
        /// </summary>
        public IReadOnlyList<string> Buttons { get; }

        public bool IsAnswered { get; private set; }

        /// <summary>
        /// The button chosen, null when the dialog was dismissed.
        /// </summary>
        public string Answer { get; private set; }

        internal void Complete(string answer)
        {
            if (IsAnswered)
                return;
            IsAnswered = true;
            Answer = answer;
            _complete(answer);
        }

        public override string ToString() => $"{Kind}: {Title} | {Message} [{string.Join("] [", Buttons)}]";
    }

    public static class AlertManager
    {
        private static readonly object Subscriber = new object();
        private static readonly List<AlertRequest> ShownList = new List<AlertRequest>();

        /// <summary>
        /// Answers given before the dialogs show; each new dialog takes the first.
        /// </summary>
        public static Queue<string> Answers { get; } = new Queue<string>();

        /// <summary>
        /// Called for each new dialog; the button text it returns answers it, null leaves it shown.
        /// </summary>
        public static Func<AlertRequest, string> Answering { get; set; }

        /// <summary>
        /// Every dialog shown since Forms.Init, oldest first.
        /// </summary>
        public static IReadOnlyList<AlertRequest> Shown
        {
            get
            {
                lock (ShownList)
                    return ShownList.ToArray();
            }
        }

        /// <summary>
        /// The topmost dialog still waiting for an answer, or null.
        /// </summary>
        public static AlertRequest Pending => Shown.LastOrDefault(a => !a.IsAnswered);

        /// <summary>
        /// Taps a button of the topmost dialog (matched without regard to case).
        /// </summary>
        public static void Answer(string button) => Answer(Pending ?? throw new InvalidOperationException("No dialog is shown."), button);

        private static void Answer(AlertRequest pending, string button)
        {
            var chosen = pending.Buttons.FirstOrDefault(b => string.Equals(b, button?.Trim(), StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"The dialog has no button \"{button}\"; it has [{string.Join("] [", pending.Buttons)}].");
            pending.Complete(chosen);
        }

        /// <summary>
        /// Dismisses the topmost dialog (the back key): an alert answers cancel, an action sheet nothing.
        /// </summary>
        public static void Dismiss()
        {
            var pending = Pending ?? throw new InvalidOperationException("No dialog is shown.");
            pending.Complete(null);
        }

        internal static void Subscribe()
        {
            lock (ShownList)
                ShownList.Clear();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, arguments) =>
            {
                var buttons = new List<string>();
                if (arguments.Accept != null)
                    buttons.Add(arguments.Accept);
                if (arguments.Cancel != null)
                    buttons.Add(arguments.Cancel);
                Show(new AlertRequest(AlertKind.Alert, arguments.Title, arguments.Message, buttons, answer => arguments.SetResult(answer != null && answer == arguments.Accept)));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, arguments) =>
            {
                var buttons = (arguments.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
                if (arguments.Destruction != null)
                    buttons.Add(arguments.Destruction);
                if (arguments.Cancel != null)
                    buttons.Add(arguments.Cancel);
                Show(new AlertRequest(AlertKind.ActionSheet, arguments.Title, null, buttons, answer => arguments.SetResult(answer)));
            });
        }

        private static void Show(AlertRequest request)
        {
            lock (ShownList)
                ShownList.Add(request);
            string answer = null;
            lock (Answers)
            {
                if (Answers.Count > 0)
                    answer = Answers.Dequeue();
            }
            answer = answer ?? Answering?.Invoke(request);
            if (answer != null)
            {
                // The user answers once the dialog is up, after the code that showed it has moved on.
                new Handler(Looper.MainLooper).Post(() =>
                {
                    if (!request.IsAnswered)
                        Answer(request, answer);
                });
            }
        }
    }
}
