// The game's shared enumerations: difficulties, levels, the build's scene list, figures, sounds and notes.
namespace Enums
{
    public enum Difficulty
    {
        Easy = 0,
        Normal = 1,
        Hard = 2,
        Chopin = 3,
        Extreme = Chopin,
        Killer = Chopin
    }

    /// <summary>
    /// Levels of the game: 11 chapters (France..Warsaw2) and 3 bonus stages.
    /// </summary>
    public enum FredericLevel
    {
        Unknown = -1,
        France = 0,
        Jamaica = 1,
        WildWest = 2,
        NewYork = 3,
        Japan = 4,
        Moscow = 5,
        Bollywood = 6,
        Istanbul = 7,
        Ireland = 8,
        Warsaw = 9,
        Warsaw2 = 10,
        JapanBonus = 11,
        JapanBonusMariaczi = 12,
        JapanBonusWitchDoctor = 13,

        Start = France,
        FredericsHead = Warsaw2,
        FactoryBonus = JapanBonus,
        ParisHistoryQuatetixSpecial = JapanBonusWitchDoctor
    }

    /// <summary>
    /// The build's scene list. A chapter takes five scenes from 3 + 5 * level: its versus intro, the intro movie,
    /// the game (also the multiplayer scene), the finisher and the outro; a bonus stage takes two.
    /// </summary>
    public enum LevelIndex
    {
        Loading = 0,
        MainMenu = 1,
        MultiplayerMenu = 2,
        France = 3,
        FranceIntro = 4,
        FranceGame = 5,
        FranceFinisher = 6,
        FranceOutro = 7,
        Jamaica = 8,
        JamaicaIntro = 9,
        JamaicaGame = 10,
        JamaicaFinisher = 11,
        JamaicaOutro = 12,
        WildWest = 13,
        WildWestIntro = 14,
        WildWestGame = 15,
        WildWestFinisher = 16,
        WildWestOutro = 17,
        NewYork = 18,
        NewYorkIntro = 19,
        NewYorkGame = 20,
        NewYorkFinisher = 21,
        NewYorkOutro = 22,
        Japan = 23,
        JapanIntro = 24,
        JapanGame = 25,
        JapanFinisher = 26,
        JapanOutro = 27,
        Moscow = 28,
        MoscowIntro = 29,
        MoscowGame = 30,
        MoscowFinisher = 31,
        MoscowOutro = 32,
        Bollywood = 33,
        BollywoodIntro = 34,
        BollywoodGame = 35,
        BollywoodFinisher = 36,
        BollywoodOutro = 37,
        Istanbul = 38,
        IstanbulIntro = 39,
        IstanbulGame = 40,
        IstanbulFinisher = 41,
        IstanbulOutro = 42,
        Ireland = 43,
        IrelandIntro = 44,
        IrelandGame = 45,
        IrelandFinisher = 46,
        IrelandOutro = 47,
        Warsaw = 48,
        WarsawIntro = 49,
        WarsawGame = 50,
        WarsawFinisher = 51,
        WarsawOutro = 52,
        Warsaw2 = 53,
        Warsaw2Intro = 54,
        Warsaw2Game = 55,
        Warsaw2Finisher = 56,
        Warsaw2Outro = 57,
        JapanBonus = 58,
        JapanBonusGame = 59,
        JapanBonusMariaczi = 60,
        JapanBonusMariacziGame = 61,
        JapanBonusWitchDoctor = 62,
        JapanBonusWitchDoctorGame = 63,
        Globe = 64,
        WiiUDrcLobby = 65
    }

    public enum LevelMovie
    {
        Globe = 0,
        Finisher = 1,
        Outro = 2
    }

    public enum GameScene
    {
        LoadingScreen = 0,
        MainMenu = 1
    }

    public enum Level
    {
        LoadingScreen = 0,
        MainMenu = 1
    }

    /// <summary>
    /// Selectable figures; each name is its prefab's name (Prefabs/Figures/{name}Figure).
    /// </summary>
    public enum Figure
    {
        Unknown = -1,
        Chopin = 0,
        Jarry,
        Bob,
        Cowboy,
        NeN,
        MasterMindX1,
        Vasily,
        Khapar,
        Sultan,
        TheGooseberries,
        Frederic,
        FunkyChopin,
        Mariaczi,
        WitchDoctor,
        MasterMindX0,
        MasterMind
    }

    public enum Peer
    {
        None,
        Server,
        Client
    }

    /// <summary>
    /// Sound effects; the value indexes Saver.clips.
    /// </summary>
    public enum SFX
    {
        None = -1,
        Click = 0,
        Connected,
        Disconnected,
        WarmUpTick,
        WarmUpGo,
        Musicality,
        Lost
    }

    public enum ScoreZone
    {
        None = -1,
        Good = 0,
        Excellent = 1,
        Perfect = 2,

        _Good = Good,
        _Excelent = Excellent,
        _Perfect = Perfect
    }

    public enum NoteType
    {
        Normal,
        Long,
        Slide,
        Bonus
    }

    public enum NoteColor
    {
        White,
        Black
    }

    public enum NoteSlideDirection
    {
        Left = 0,
        Right = 1
    }
}
