/*
 * Drives the whole player through Program's text interface. Helpers.Launch boots it in a culture,
 * Command sends a tap, click, slide, rotate, back or lifecycle event and returns the printed
 * screen, and Screen prints it again. Assertions read named texts, images, colours and animator
 * states from that printout, and saved state from Helpers.PageNum and settings.xml. Printed page
 * numbers start at 1 and currentPageNum at 0, e.g. slide 5 shows Page 5 and stores 4. The tests
 * depend on the English and Russian books' chapter names and page counts.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreenTests {
    /// <summary>
    /// Reads the settings file in the current data folder.
    /// </summary>
    static string Settings => File.ReadAllText(Path.Combine(Application.persistentDataPath, "settings.xml"));

    [Fact]
    public void MenuShowsClockPlaceAndChapterAndItsSliderTurnsPages() {
        Helpers.Launch("en-US");
        Assert.DoesNotContain("text Location", Program.Screen());
        // A tap in the middle of the page opens the menu, and only then does Location print.
        var menu = Program.Command("tap 540 960");
        Assert.Contains("animator Menu: MenuShow", menu);
        Assert.Matches("text Clock: [0-2][0-9]:[0-5][0-9]", menu);
        Assert.Contains("text Location: Page 1 of 20", menu);
        // A long chapter name is cut and ends with "..."; carriage returns are removed so the
        // trailing \n check works with either line ending.
        Assert.Contains("text Chapter: The Keeper of the Northern Light A...\n", menu.Replace("\r", ""));
        Assert.Contains("text Location: Page 5 of 20", Program.Command("slide 5"));
        Assert.Equal(4, Helpers.PageNum);
        Assert.Contains("text Chapter: Chapter One. The Letter. The Decis...", Program.Screen());

        Program.Command("rotate");
        Program.Command("tap 960 540");
        Assert.Contains("text Location: Page 4 of 17", Program.Command("slide 4"));
        // In landscape the slider counts spreads (17); spread 4 stores page 6, which is (4 - 1) ×
        // 2.
        Assert.Equal(6, Helpers.PageNum);
        Assert.Contains("text Name: Chapter One", Program.Command("click Contents"));
    }

    [Fact]
    public void BackClosesPanelThenMenuThenScreenThenTheApplication() {
        Helpers.Launch("en-US");
        Program.Command("tap 540 960");
        Assert.Contains("animator Menu: MenuShow TopPanelShow", Program.Command("click TopPanel"));
        // First back closes the panel and keeps the menu; the second closes the menu.
        Assert.Contains("animator Menu: MenuShow\n", Program.Command("back").Replace("\r", ""));
        Assert.DoesNotContain("animator Menu", Program.Command("back"));
        // Each pair is the command that opens a screen and a text that only that screen prints;
        // the map viewer needs page 7, reached with slide 7 and a back that closes the menu.
        var screens = new[] { ("click Settings", "text Title: Settings"), ("click Shop", "image ShopItem"), ("click Contents", "text Name: Chapter One"), ("tap 540 1409", "image Image: map") };
        foreach (var (open, shown) in screens) {
            Program.Command("tap 540 960");
            if (open.StartsWith("tap")) Program.Command("slide 7");
            if (open.StartsWith("tap")) Program.Command("back");
            Assert.Contains(shown, Program.Command(open));
            var back = Program.Command("back");
            // page at shows the book page is drawn again after back.
            Assert.Contains("page at", back);
            Assert.DoesNotContain(shown, back);
        }
        // A screen opened over another replaces it, and back shows it once again.
        Program.Command("tap 540 960");
        Program.Command("click Settings");
        Program.Command("click Shop");
        var settings = Program.Command("back");
        // Shop replaced Settings, so back shows Settings exactly once, and the next back closes
        // it.
        Assert.Single(settings.Split('\n'), l => l.StartsWith("text Title: Settings"));
        Assert.DoesNotContain("text Title: Settings", Program.Command("back"));
        Program.Command("tap 100 960");
        File.Delete(Path.Combine(Application.persistentDataPath, "settings.xml"));
        Program.Command("back");
        // The file was deleted before the last back, so the file checked below was written as the
        // app quit.
        Assert.True(Engine.Quitting);
        Assert.Contains("<currentPageNum>5</currentPageNum>", Settings);
    }

    [Fact]
    public void ContentsListsEntriesWithPagesAndOpensThem() {
        Helpers.Launch("en-US");
        // Turns one page forward before the contents are opened.
        Program.Command("tap 1000 960");
        Program.Command("tap 540 960");
        var contents = Program.Command("click Contents");
        var names = contents.Split('\n').Where(l => l.StartsWith("text Name: ")).ToList();
        // Every table of contents entry is listed except one, the book title.
        Assert.Equal(Helpers.Game.BookData.toc.Count - 1, names.Count);
        Assert.DoesNotContain(names, n => n.Contains("The Keeper of the Northern Light"));
        Assert.Contains("text Subheader: The Lamp", contents);
        // Each entry prints name, subheading and page number in that order; Chapter Two shows page
        // 8.
        Assert.Contains("text Name: Chapter Two colour (0.2, 0.2, 0.2, 1)\ntext Subheader: The Lamp colour (0.2, 0.2, 0.2, 1)\ntext PageNumber: 8", contents.Replace("\r", ""));

        Assert.Contains("*Chapter Two*", Program.Command("click Chapter Two"));
        // Opening an entry jumps to its page: shown as 8, stored as 7.
        Assert.Equal(7, Helpers.PageNum);
        Program.Command("tap 540 960");
        Program.Command("click Contents");
        // ContentsBack closes the list without moving the page.
        Assert.Contains("*Chapter Two*", Program.Command("click ContentsBack"));
        Assert.Equal(7, Helpers.PageNum);

        // In landscape the numbers are spreads.
        Program.Command("rotate");
        Program.Command("tap 960 540");
        var spreads = Program.Command("click Contents").Replace("\r", "");
        // Splits the printout after The Lamp's page-number label and parses the number that
        // follows.
        var spread = int.Parse(spreads.Split("text Subheader: The Lamp colour (0.2, 0.2, 0.2, 1)\ntext PageNumber: ")[1].Split(' ')[0]);
        Assert.Contains("*Chapter Two*", Program.Command("click Chapter Two"));
        // Spread s starts at stored page (s - 1) × 2, e.g. spread 5 gives 8.
        Assert.Equal((spread - 1) * 2, Helpers.PageNum);
    }

    [Fact]
    public void SettingsApplyOnlyOnSave() {
        Helpers.Launch("en-US");
        Program.Command("tap 1000 960");
        Program.Command("tap 1000 960");
        Program.Command("tap 1000 960");
        // After three forward taps, this page's lines are kept for comparison.
        var before = Helpers.PageLines(Program.Screen());
        Program.Command("tap 540 960");
        Program.Command("click Settings");
        Program.Command("click NightModeToggle");
        var unsaved = Program.Command("click FontSizeToggle");
        // Toggles alone change only the settings screen: the page lines stay the same and no dark
        // colour appears.
        Assert.Equal(before, Helpers.PageLines(unsaved));
        Assert.DoesNotContain("colour (0.25", unsaved);
        Program.Command("click Close");
        // Close throws the toggles away.
        Assert.False(Helpers.Game.Settings.NightModeEnabled);

        Program.Command("tap 540 960");
        Program.Command("click Settings");
        Program.Command("click NightModeToggle");
        Program.Command("click FontSizeToggle");
        var saved = Program.Command("click Save");
        Assert.Contains("image Book:  colour (0.25, 0.25, 0.25, 1)", saved);
        Assert.Contains("  text white", saved);
        // Save applies both: a dark grey book background, white text and Large font size.
        Assert.Equal(SettingsFontSize.Large, Helpers.Game.Settings.FontSize);
        var large = Helpers.PageLines(saved);
        Assert.NotEqual(before, large);
        // The first three words of the old page still appear in the new Large layout.
        Assert.Contains(string.Join(" ", before[0].Split(' ').Take(3)), string.Join(" ", large));

        var log = new StringWriter();
        var error = Console.Error;
        // Reset's message goes to standard error, so it is captured in a writer that is swapped
        // back right after the click.
        Console.SetError(log);
        Program.Command("tap 540 960");
        Program.Command("click Settings");
        Program.Command("click Reset");
        Console.SetError(error);
        Assert.Contains("ResetPrefs() complete", log.ToString());
    }

    [Fact]
    public void LanguageDialogSwitchesTheInterfaceAndSaveOpensThatBook() {
        Helpers.Launch("en-US");
        Program.Command("tap 540 960");
        Program.Command("click Settings");
        Assert.Contains("text Title: Choose a language", Program.Command("click LanguageButton"));
        Assert.DoesNotContain("Choose a language", Program.Command("click English"));
        Program.Command("click LanguageButton");
        // Picking the current language, or Cancel, closes the dialog.
        Assert.DoesNotContain("Choose a language", Program.Command("click Cancel"));
        Program.Command("click LanguageButton");
        var russian = Program.Command("click Russian");
        Assert.Contains("image Flag: flag-ru", russian);
        Assert.Contains("text Title: Настройки", russian);
        // Picking Russian changes the interface at once, before Save: the flag and the settings
        // title change.
        Assert.DoesNotContain("Choose a language", russian);

        Program.Command("click Save");
        // Gives the Russian book time to load before its name is checked.
        Program.Command("wait 3");
        Assert.Equal("Смотритель Северного маяка", Helpers.Game.BookData.name);
        // Scene 1 starting again counts as a launch, so the shop opens over the book.
        Assert.Equal("*Смотритель Северного маяка*", Helpers.PageLines(Program.Command("click ShopClose"))[0]);
        // The chosen language is written to the settings file.
        Assert.Contains("<Language>Russian</Language>", Settings);
    }

    [Fact]
    public void ImageViewerOpensForMagnifiedImagesAndZooms() {
        Helpers.Launch("en-US");
        Program.Command("tap 540 960");
        var page = Program.Command("slide 7");
        Program.Command("back");
        // Page 7 prints the map with its size and position; tapping that position opens it.
        Assert.Contains("[image map 726x484 at 540,1409]", page);
        Assert.Contains("image Magnifier: magnifier-plus-day", page);

        var viewer = Program.Command("tap 540 1409");
        Assert.Contains("image Image: map\n", viewer.Replace("\r", ""));
        // The viewer shows the minus magnifier where the page showed plus.
        Assert.Contains("image Magnifier: magnifier-minus-day", viewer);
        Assert.Contains("image Image: map scale 2", Program.Command("doubletap 540 960"));
        // Double taps switch between scale 2 and no scale.
        Assert.Contains("image Image: map\n", Program.Command("doubletap 540 960").Replace("\r", ""));
        Assert.Contains("image Image: map scale 9", Program.Command("pinch 540 960 100 150"));
        Assert.Contains("image Image: map scale 16", Program.Command("pinch 540 960 100 900"));
        // Pinches change the scale, which stops at 16, and a narrowing pinch returns it to no
        // scale.
        Assert.Contains("image Image: map\n", Program.Command("pinch 540 960 200 10").Replace("\r", ""));
        Assert.Contains("[image map", Program.Command("tap 540 960"));
        // A tap closes the viewer and the page stays at 6.
        Assert.Equal(6, Helpers.PageNum);

        // The tree has its magnifier off: a tap on it turns no page and opens nothing.
        while (!Program.Screen().Contains("[image tree")) Program.Command("tap 1000 960");
        // Takes the tree's printed x and y from the text after " at ".
        var at = Program.Screen().Split('\n').First(l => l.Contains("[image tree")).Split(" at ")[1].Trim(' ', ']', '\r').Split(',');
        int num = Helpers.PageNum;
        Program.Command("tap " + at[0] + " " + at[1]);
        Assert.Equal(num, Helpers.PageNum);
        // Neither the page nor the viewer changes.
        Assert.DoesNotContain("image Image", Program.Screen());
    }

    [Fact]
    public void ShopOpensOnTheSecondLaunchThenEveryThird() {
        var data = Helpers.NewEngine();
        var shown = Enumerable.Range(1, 5).Select(i => {
            Helpers.Launch("en-US", data);
            var screen = Program.Screen();
            // The first four launches quit so that the next one starts over the same data folder;
            // the fifth stays open for the checks below.
            if (i < 5) Application.Quit();
            return screen.Contains("image ShopItem");
        }).ToArray();
        // The shop shows on launches 2 and 5, three launches apart.
        Assert.Equal(new[] { false, true, false, false, true }, shown);

        var shop = Program.Screen();
        Assert.Contains("image ShopItem: shop-item-en", shop);
        Assert.DoesNotContain("arrow-", shop);
        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        Program.Command("click ShopItem");
        // Standard output is captured only for the click, which must print an OpenURL line.
        Console.SetOut(stdout);
        Assert.StartsWith("OpenURL https://", output.ToString());
        Assert.Contains("page at", Program.Command("click ShopClose"));
    }

    [Fact]
    public void PauseSavesAndResumeReloadsAndABrokenFileGivesDefaults() {
        var data = Helpers.NewEngine();
        // A corrupt settings file is replaced by defaults when the app launches.
        File.WriteAllText(Path.Combine(data, "settings.xml"), "not xml");
        Helpers.Launch("en-US", data);
        Assert.Contains("<FontSize>Normal</FontSize>", Settings);
        Program.Command("tap 1000 960");
        Program.Command("pause");
        var saved = Settings;
        Assert.Contains("<NightModeEnabled>false</NightModeEnabled>", saved);
        Assert.Contains("<Language>English</Language>", saved);
        // The saved LaunchNumber is still 0 on this first launch.
        Assert.Contains("<LaunchNumber>0</LaunchNumber>", saved);
        Assert.Contains("<currentPageNum>1</currentPageNum>", saved);

        File.WriteAllText(Path.Combine(data, "settings.xml"), saved.Replace("<currentPageNum>1</currentPageNum>", "<currentPageNum>5</currentPageNum>"));
        Program.Command("resume");
        // Resume reads the edited file from disk, so the stored page becomes 5.
        Assert.Equal(5, Helpers.PageNum);
    }
}
