/// <summary>
/// The loading progress shown on the splash, from 0 to 1.
/// </summary>
public interface ISplashProgress {
    float Progress { get; set; }
}
