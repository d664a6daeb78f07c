/*
 * xUnit tests that drive the reader as a user would: Helpers.Launch starts it under a system
 * locale, Program.Command sends tap, swipe, slide, rotate, back and click commands, and each call
 * returns the screen as text. The asserts read that text through Helpers.PageLines and
 * Helpers.PageNum. Tap and swipe coordinates assume a 1080x1920 portrait screen until it is
 * rotated.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests {
    [Fact]
    public void FirstLaunchShowsTheSplashThenTheBookOfTheSystemLanguage() {
        // Launch returns the splash dump, and the progress pattern needs a fill of 0.something, so
        // the splash is caught before loading finishes.
        var splash = Helpers.Launch("en-US");
        Assert.Contains("image SplashImage: splash-en", splash);
        Assert.Matches("image Fill: progress fill 0\\.[0-9]+", splash);
        var screen = Program.Screen();
        Assert.Equal("*The Keeper of the Northern Light*", Helpers.PageLines(screen)[0]);
        // The language taken from the locale is saved in settings.xml under persistentDataPath.
        Assert.Contains("<Language>English</Language>", File.ReadAllText(Path.Combine(Application.persistentDataPath, "settings.xml")));

        Assert.Contains("splash-ru", Helpers.Launch("ru-RU"));
        Assert.Equal("*Смотритель Северного маяка*", Helpers.PageLines(Program.Screen())[0]);
        // A tap in the middle of the screen shows the contents label in the book's language.
        Assert.Contains("text ContentsLabel: Содержание", Program.Command("tap 540 960"));

        Assert.Contains("splash-cn", Helpers.Launch("zh-CN"));
        Assert.Equal("*北方灯塔的守护人*", Helpers.PageLines(Program.Screen())[0]);
    }

    [Fact]
    public void PagesShowWhatTheBookHoldsAndNoLineLeavesThePage() {
        Helpers.Launch("en-US");
        // Twenty screens: the first as it stands, then one per tap on the right side, which turns
        // to the next page.
        var pages = Enumerable.Range(0, 20).Select(i => i == 0 ? Program.Screen() : Program.Command("tap 1000 960")).ToList();
        var lines = pages.SelectMany(Helpers.PageLines).ToList();

        var chapter = pages.Single(p => p.Contains("*Chapter One*"));
        Assert.Contains("image FrameBase: frame-base", chapter);
        // Screen lines read as two spaces, then x,y, then the text, so the heading must sit at an
        // x in the 300s and a y in the 900s.
        Assert.Matches("\n  3[0-9][0-9],9[0-9][0-9] \\*Chapter One\\*", chapter);
        Assert.Contains("Every morning the sun rose over the _eastern_ hills, and", lines);
        Assert.Contains(lines, l => l.StartsWith("*Note*: "));
        Assert.Contains(lines, l => l.StartsWith("—\u00A0Bad news?"));
        // A line ending in a hyphen after a letter shows that words are split at the margin.
        Assert.Contains(lines, l => l.EndsWith("-") && char.IsLetter(l[l.Length - 2]));
        Assert.Contains("[image map 726x484 at 540,", string.Concat(pages));
        Assert.Contains("_Map of the northern coast_", lines);
        // A paragraph's first line is indented, the others start at the margin.
        Assert.Contains("\n  126,1456 Every morning", string.Concat(pages));
        // 126 minus 86 gives a first-line indent of 40.
        Assert.Contains("\n  86,1402 every morning", string.Concat(pages));
        // breakpage: the next section opens a page.
        Assert.Equal("*The Journey North*", Helpers.PageLines(pages.Single(p => p.Contains("The Journey North")))[0]);

        // Each quad's right edge, offset by its text's left edge, must stay inside its page's
        // screen rectangle.
        foreach (var page in Object.FindObjectsOfType<BPage>()) {
            var rect = ((RectTransform)page.transform).ScreenRect;
            foreach (var text in page.GetComponentsInChildren<CustomText>()) {
                var left = ((RectTransform)text.transform).ScreenRect.x;
                Assert.All(text.mesh.quads, q => Assert.True(left + q[1].position.x <= rect.x + rect.width));
            }
        }
    }

    [Fact]
    public void TapsAndSwipesTurnPagesWithinTheBook() {
        Helpers.Launch("en-US");
        // A left tap on page 0 stays on page 0.
        Program.Command("tap 100 960");
        Assert.Equal(0, Helpers.PageNum);
        Program.Command("tap 1000 960");
        Assert.Equal(1, Helpers.PageNum);
        // A right-to-left swipe goes forward; the reverse swipe goes back.
        Program.Command("swipe 900 900 200 900");
        Assert.Equal(2, Helpers.PageNum);
        Program.Command("swipe 200 900 900 900");
        Assert.Equal(1, Helpers.PageNum);
        Program.Command("tap 100 960");
        Assert.Equal(0, Helpers.PageNum);
        Program.Command("slide 20");
        Program.Command("tap 540 960");
        Program.Command("slide 20");
        Program.Command("back");
        // After the slide, tap and back steps the reader is on page 19; a right tap there changes
        // neither the screen nor the index.
        Assert.Equal(19, Helpers.PageNum);
        var last = Program.Screen();
        Assert.Equal(last, Program.Command("tap 1000 960"));
        Assert.Equal(19, Helpers.PageNum);
    }

    [Fact]
    public void RotatingShowsASpreadAtTheSameTextAndBack() {
        Helpers.Launch("en-US");
        Program.Command("tap 1000 960");
        Program.Command("tap 1000 960");
        Program.Command("tap 1000 960");
        // The first words on screen; the landscape pages break their lines elsewhere.
        var text = string.Join(" ", Helpers.PageLines(Program.Screen())[0].Split(' ').Take(3));

        var spread = Program.Command("rotate");
        Assert.StartsWith("screen 1920x1080", spread);
        Assert.Equal(2, spread.Split('\n').Count(l => l.StartsWith("page at")));
        Assert.Contains(text, string.Join(" ", Helpers.PageLines(spread)));
        // In a spread the left page has an even index, and turns move by two pages.
        Assert.Equal(0, Helpers.PageNum % 2);
        int left = Helpers.PageNum;
        Program.Command("tap 1800 540");
        Assert.Equal(left + 2, Helpers.PageNum);
        Program.Command("swipe 200 500 1700 500");
        Assert.Equal(left, Helpers.PageNum);

        var single = Program.Command("rotate");
        Assert.Single(single.Split('\n'), l => l.StartsWith("page at"));
        // Rotating back keeps the spread's first three words on the single page.
        Assert.Contains(string.Join(" ", Helpers.PageLines(spread)[0].Split(' ').Take(3)), string.Join(" ", Helpers.PageLines(single)));
    }

    [Fact]
    public void QuittingSavesTheReadingPlace() {
        // Both launches share one engine data object, so the place saved on quit can be read back.
        var data = Helpers.NewEngine();
        Helpers.Launch("en-US", data);
        Program.Command("tap 1000 960");
        Program.Command("tap 1000 960");
        Program.Command("tap 1000 960");
        var page = Program.Screen();
        Application.Quit();
        Assert.True(Engine.Quitting);

        // The second launch opens the shop over the book.
        Helpers.Launch("en-US", data);
        Assert.Equal(Helpers.PageLines(page), Helpers.PageLines(Program.Command("click ShopClose")));
    }
}
