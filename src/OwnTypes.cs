// Small own types named by the game's files: enums, the panel interface, the PK room states.

/// <summary>Kind of practice content a game or question uses.</summary>
public enum GameType { Word, Paragraph, Dialogue }

/// <summary>Kind of personal-centre element (ElementData.type).</summary>
public enum ElementType { Word, Paragraph, Dialogue }

/// <summary>Pointer event slot of MyUIEvent.SetEvent.</summary>
public enum UIEventType { PointerEnter, PointerClick, PointerUp, PointerExit, PointerDown }

/// <summary>PK ranking list: single players or teams.</summary>
public enum PKRankType { Self, Team }

/// <summary>Kind of question the attack quiz shows: word drills or the other-subject question bank.</summary>
public enum MoldType { WORD, OTHERQUESTIONBANK }

/// <summary>IP address family.</summary>
public enum ADDRESSFAM { IPv4, IPv6 }

/// <summary>Contract of the MyBase panels (MyBase implements it).</summary>
public interface IMyBase { }

/// <summary>PK match manager; the hall and room list read its room states.</summary>
public class GameManager
{
    /// <summary>Value of the room property ROOM_STATUS: 0 while the room is set up, 1 when it can be joined.</summary>
    public enum RoomStatus { CREATING = 0, CREATE_OK = 1, START_GAME = 2 }
}
