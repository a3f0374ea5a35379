// Stand-in for Android's launcher, screen and user: starts SciR.Droid's launcher activity, answers its intents and
// takes show / tap TEXT / select TEXT / type N TEXT / back / wait S / quit from stdin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;

var main = new Handler(Looper.MainLooper);
Looper.PrepareMainLooper();
// Every alert is printed and answered with false at once, as if the user had picked the cancel
// choice; on Android the alert stays open until the user taps.
MessagingCenter.Subscribe<Page, AlertArguments>(main, "Xamarin.SendAlert", (_, a) =>
{
    Console.WriteLine($"ALERT {a.Title}: {a.Message}");
    a.SetResult(false);
});
Activity.ActivityStarted += (activity, intent, requestCode) =>
{
    if (intent.Action == Intent.ActionCreateDocument)
    {
        // The create-document picker gets no user: an empty file named by the intent's title is
        // made under Download in the user profile and returned as Ok on the next main-loop turn,
        // while Android lets the user choose the place or cancel.
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Download", intent.GetStringExtra(Intent.ExtraTitle));
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.Create(path).Dispose();
        Console.WriteLine($"PICKER {intent.Type}: {path}");
        main.Post(() => activity.DispatchActivityResult(requestCode, Result.Ok, new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(path)))));
    }
    else
        Console.WriteLine(intent.Action == Intent.ActionView ? $"VIEW {intent.Data} ({intent.Type})" : $"START {intent.Action}");
};

var launcher = Assembly.Load("SciR.Droid").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
((Activity)Activator.CreateInstance(launcher)).PerformCreate(null);
new Thread(() =>
{
    Thread.Sleep(300);
    string line;
    while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
    {
        if (line.Length == 0) continue;
        Console.WriteLine("> " + line);
        var parts = line.Split(' ', 2);
        if (parts[0] == "wait")
            Thread.Sleep((int)(double.Parse(parts.ElementAtOrDefault(1) ?? "1", System.Globalization.CultureInfo.InvariantCulture) * 1000));
        else
        {
            using var done = new ManualResetEventSlim();
            main.Post(() => { try { Screen.Command(parts[0], parts.ElementAtOrDefault(1) ?? ""); } catch (Exception e) { Console.WriteLine("ERROR " + e); } finally { done.Set(); } });
            done.Wait();
            Thread.Sleep(300);
        }
    }
    Looper.MainLooper.Quit();
}) { IsBackground = true }.Start();
Looper.Loop();

static class Screen
{
    // The pages on screen, from the root (or the top modal page) down to the page the user sees.
    static List<Page> Shown()
    {
        var pages = new List<Page>();
        var root = Application.Current.MainPage;
        for (Page page = root.Navigation.ModalStack.LastOrDefault() ?? root; page != null;)
        {
            pages.Add(page);
            page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
        }
        return pages;
    }

    // The visible elements of a view tree in order (list views are not entered: their rows are their cells).
    static IEnumerable<Element> Visible(Element element)
    {
        if (element == null || element is VisualElement v && !v.IsVisible) yield break;
        yield return element;
        if (element is ListView) yield break;
        var children = element is ViewCell cell ? new Element[] { cell.View } : element.LogicalChildren.ToArray();
        foreach (var child in children)
            foreach (var e in Visible(child)) yield return e;
    }

    static IEnumerable<(ListView List, int Index, Cell Cell, string Text)> Rows(Element root) =>
        Visible(root).OfType<ListView>().SelectMany(list => ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<Cell>()
            .Select((cell, i) => (list, i, cell, CellText(cell))));

    static string CellText(Cell cell) => cell is TextCell t ? string.Join(" | ", new[] { t.Text, t.Detail }.Where(s => !string.IsNullOrEmpty(s)))
        : string.Join(" | ", Visible(cell).OfType<Label>().Select(LabelText).Where(s => !string.IsNullOrEmpty(s)));

    static string LabelText(Label label) => label.FormattedText?.ToString() ?? label.Text;

    static bool Has(string text, string wanted) => text?.IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0;

    public static void Command(string command, string arg)
    {
        var shown = Shown();
        var page = shown.Last();
        var flyout = shown.OfType<FlyoutPage>().FirstOrDefault();
        var tabs = shown.OfType<TabbedPage>().LastOrDefault();
        var toolbar = shown.SelectMany(p => p.ToolbarItems);
        switch (command)
        {
            case "show":
                if (flyout != null)
                    Console.WriteLine("menu: " + string.Join(" | ", Rows(flyout.Flyout).Select(r => r.Text)));
                Console.WriteLine($"== {page.Title} ({page.GetType().Name})");
                if (tabs != null)
                    Console.WriteLine("tabs: " + string.Join(" | ", tabs.Children.Select(t => t == tabs.CurrentPage ? $"[{t.Title}]" : t.Title)));
                if (toolbar.Any())
                    Console.WriteLine("toolbar: " + string.Join(" | ", toolbar.Select(t => t.Text)));
                int entries = 0;
                foreach (var e in Visible(page))
                {
                    if (e is Label l && !string.IsNullOrEmpty(LabelText(l))) Console.WriteLine("label: " + LabelText(l));
                    else if (e is Entry en) Console.WriteLine($"entry {entries++}: {(string.IsNullOrEmpty(en.Text) ? "(" + en.Placeholder + ")" : en.IsPassword ? "****" : en.Text)}");
                    else if (e is Button b) Console.WriteLine($"button: [{b.Text}]" + (b.IsEnabled ? "" : " (disabled)"));
                    else if (e is ListView lv) foreach (var r in Rows(page).Where(r => r.List == lv)) Console.WriteLine("row: " + r.Text);
                }
                break;
            case "tap":
                var button = Visible(page).OfType<Button>().FirstOrDefault(b => Has(b.Text, arg));
                var item = toolbar.FirstOrDefault(t => Has(t.Text, arg));
                var tab = tabs?.Children.FirstOrDefault(t => Has(t.Title, arg));
                if (button != null && button.IsEnabled) button.SendClicked();
                else if (item != null) ((IMenuItemController)item).Activate();
                else if (tab != null) tabs.CurrentPage = tab;
                else Console.WriteLine($"no enabled button, toolbar item or tab '{arg}'");
                break;
            case "select":
                var row = Rows(page).Concat(Rows(flyout?.Flyout)).FirstOrDefault(r => Has(r.Text, arg));
                if (row.List == null) Console.WriteLine($"no row '{arg}'");
                else row.List.NotifyRowTapped(row.Index, row.Cell);
                break;
            case "type":
                var words = arg.Split(' ', 2);
                var entry = Visible(page).OfType<Entry>().ElementAtOrDefault(int.Parse(words[0]));
                if (entry == null) Console.WriteLine($"no entry {words[0]}");
                else entry.Text = words.ElementAtOrDefault(1) ?? "";
                break;
            case "back":
                var modal = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault();
                // When the back press is not handled, the top modal page is popped; on the root
                // page only a note is printed, where Android would send the app to the background.
                if (modal != null ? !modal.SendBackButtonPressed() : !Application.Current.MainPage.SendBackButtonPressed())
                {
                    if (modal != null) Application.Current.MainPage.Navigation.PopModalAsync();
                    else Console.WriteLine("(back on the first page: the app goes to the background)");
                }
                break;
            default:
                Console.WriteLine("commands: show, tap TEXT, select TEXT, type N TEXT, back, wait S, quit");
                break;
        }
    }
}
