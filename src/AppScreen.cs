public enum AppScreen {
    None,
    Book,
    BookContents,
    ImageViewer,
    Settings,
    Shop
}
