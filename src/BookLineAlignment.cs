public enum BookLineAlignment {
    Left,
    Right,
    Center,
    Justified
}
