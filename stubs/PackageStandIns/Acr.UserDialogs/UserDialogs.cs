// Stand-in for Acr.UserDialogs (package not served here): every dialog is a line on the console, and
// a question's answer is the next line of standard input; end of input answers with the cancel button.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void Toast(string message);
        void Alert(string message, string title = null);
        void ShowLoading(string title = null);
        void HideLoading();
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
    }

    public static class UserDialogs
    {
        static IUserDialogs instance;

        public static void Init(object activity)
        {
            instance = new UserDialogsImpl();
        }

        public static IUserDialogs Instance => instance ?? throw new InvalidOperationException("UserDialogs.Init must be called from the first activity");
    }

    public class UserDialogsImpl : IUserDialogs
    {
        /// <summary>
        /// A read that a cancelled question left waiting; its line answers the next question.
        /// </summary>
        static Task<string> pendingLine;

        public void Toast(string message) => Console.WriteLine("[toast] " + message);

        public void Alert(string message, string title = null) => Console.WriteLine("[alert] " + title + ": " + message);

        public void ShowLoading(string title = null) => Console.WriteLine("[loading] " + title);

        public void HideLoading()
        {
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            Console.WriteLine("[confirm] " + (title == null ? "" : title + ": ") + message + " (y = " + okText + ", n = " + cancelText + ")");
            var answer = (await ReadAnswer(cancelToken))?.Trim();
            return answer != null && (answer == "y" || answer.Equals(okText, StringComparison.OrdinalIgnoreCase));
        }

        public async Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            Console.WriteLine("[action sheet] " + title + ": " + string.Join(", ", buttons.Select((b, i) => (i + 1) + " = " + b)) + ", 0 = " + cancel);
            var answer = (await ReadAnswer(cancelToken))?.Trim();
            return int.TryParse(answer, out var number) && number >= 1 && number <= buttons.Length ? buttons[number - 1]
                : buttons.FirstOrDefault(b => b.Equals(answer, StringComparison.OrdinalIgnoreCase)) ?? cancel;
        }

        /// <summary>
        /// The next input line, or null at its end; a cancelled token cancels the question.
        /// </summary>
        static async Task<string> ReadAnswer(CancellationToken? cancelToken)
        {
            if (pendingLine == null)
                pendingLine = Task.Run(() => Console.In.ReadLine());
            var cancelled = new TaskCompletionSource<string>();
            using ((cancelToken ?? CancellationToken.None).Register(() => cancelled.TrySetCanceled()))
            {
                var line = await await Task.WhenAny(pendingLine, cancelled.Task);
                pendingLine = null;
                return line;
            }
        }
    }
}
