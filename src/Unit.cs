/// <summary>
/// The word being measured: its first character and accumulated width; zero width means empty.
/// </summary>
public struct Unit {

    public int startCharPos;
    public int pixelSize;

    public void Reset(int newStartPos){
        startCharPos = newStartPos;
        pixelSize = 0;
    }

    public bool empty {
        get{ return pixelSize == 0; }
    }
}
