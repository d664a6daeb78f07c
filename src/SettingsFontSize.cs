public enum SettingsFontSize {
    Normal,
    Large,
    Small
}
