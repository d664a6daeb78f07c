public enum ShopItemType {
    IrisAndDeadlyMiasma
}
