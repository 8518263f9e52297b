/// <summary>
/// Keeps one static game mode shared by all callers. Until something assigns it, the mode is
/// StoryMode, the enum's default.
/// </summary>
public class Game {
    public enum GameModeEnum { StoryMode, ChallengeMode } 
    private static GameModeEnum gameMode;
    
    public static GameModeEnum GameMode {
        get {
            return gameMode;
        }
        set {
            gameMode = value;
        }
    }

    public static bool IsChallengeMode {
        get {
            return gameMode == GameModeEnum.ChallengeMode;
        }
    }
}
