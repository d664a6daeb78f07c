public enum BookPageAnimation {
    None,
    ToLeft,
    ToRight
}
