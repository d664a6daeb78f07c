public enum BookFontSize {
    Normal,
    Small,
    H1,
    H2,
    H3
}
