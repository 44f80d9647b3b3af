/*
 * Defines the shared data types, enums, delegate and event names used across the AR code. It also
 * defines the IISARWrapper interface, through which camera control, texture pointers, pose data
 * and template loading are requested from a platform implementation.
 */
using System;


/// <summary>
/// A class rather than a struct, yet still passed by ref to ISARGetTempSize.
/// </summary>
public class TempSize
{
    public int nWidth;
    public int nHeight;
};

/// <summary>
/// Status code with position and orientation float arrays, passed by ref to ISARUpdateCameraPose.
/// </summary>
public struct PoseData
{
    public int status;
    public float[] position;
    public float[] orientation;
};

public enum ARPlayMode
{
    MODE_COMMON = 0,
    MODE_CACHE = 1,
    MODE_DEPEND_ON = 2,
};

public enum ARThemeStatus
{
    /// <summary>
    /// The camera status is -1, below the uninitialised value 0; the remaining states count up from
    /// 1 to 5.
    /// </summary>
    STATUS_CAMERA = -1,
    STATUS_UNINIT = 0,
    STATUS_SEARCH = 1,
    STATUS_INIT = 2,
    STATUS_WAITTING_INFOMATION = 3,
    STATUS_LOAD_INFOMATION = 4,
    STATUS_LOAD_FINISHED = 5,
};

public enum ActionType
{
    NONE = -1,
    CALL = 0,
    LINK = 1,
    GEO = 2,
    EXPAND = 3,
    VIDEO = 4,
    THREE_D = 5,
    MUSIC = 6,
    ALBUM = 7,
    APP_DOWNLOAD = 8,
    PICTURE = 9,
    TEXT = 10,
    TRIGGER = 11,
    GRAPH = 12,
    LINE = 13,
    VIDEO_EXT = 14,
    JUMP_PAGE = 15,
    REDPACKET = 16,
    TEXTURE_CHANGE = 17,
    PLAY_ANIMATION = 18,
    NOWDIGETS_ACTION = 19,
    WATCH_COMPONENT = 20,
    LOOK_NEAR = 21,
    FORM_CONTENT = 22,
    WIDGET_CONTENT_ACTION = 23,
    SHARE_ACTION = 24,
    /// <summary>
    /// Values 25 and 26 are not assigned, so Custom_ACTION is 27.
    /// </summary>
    Custom_ACTION = 27,
};

public enum AnimationDirection
{
    NONE_DIRECTION = 0,
    TOP_TO_BOTTOM = 1,
    BOTTOM_TO_UP = 2,
    LEFT_TO_RIGHT = 3,
    RIGHT_TO_LEFT = 4,
    CLOCKWISE = 5,
    ANTICLOCKWISE = 6,
    INSIDE_TO_OUTSIDE = 7,
    OUTSIDE_TO_INSIDE = 8,
};

public enum AnimationType
{
    NONE = 0,
    POSITION = 1,
    SCALE = 2,
    ROTATE = 3,
    COLOR = 4,
    UV_ANIMATION_ERASE = 5,
    UV_ANIMATION_CUT = 6,
    UV_OFFSET = 7,
    UV_SCALE = 8,
    PATH = 9,
    SCALE_DISAPPEAR = 10,
};

/// <summary>
/// Single-argument callback type; EventType below holds string event names.
/// </summary>
public delegate void EventHandler(object val);

public static class EventType
{
    public const string BeginGame = "beginGame";
    public const string EndGame = "endGame";
    public const string UpdateTime = "updateTime";
    public const string CollisonCircle = "collisonCircle";
    public const string PauseGame = "pauseGame";
    public const string BreakLastCount = "breakLastCount";
    public const string CicleState = "cicleState";
};

/// <summary>
/// Camera members return int codes, texture updates return IntPtr, and pose and template size come
/// back through ref arguments.
/// </summary>
public interface IISARWrapper
{
    int ARCameraInitCamera(int camera);
    int ARCameraDeinitCamera();
    int ARCameraStart();
    int ARCameraStop();
    int ARCameraSetFlashTorchMode(int on);
    int ARCameraSetFocusMode(int focusMode);
    IntPtr ARCameraUpdateTexture();
    IntPtr ARCameraUpdateTexture_y();
    IntPtr ARCameraUpdateTexture_uv();
    float[] GetProjectionMatrixForAndroid(float nearClip, float farClip, int screenOrientation);
    void ISARUpdateCameraPose(ref PoseData poseData);
    bool ISARLoadTempLate(string filePath);
    void ISARGetTempSize(ref TempSize tempSize);
    void StartAR();
    void StopAR();
    bool ISARIsRun();
};

public enum ISARLoopType
{
    none = 0,
    loop = 1,
    pingPong = 2,
};

internal struct ISARMacros
{
    /// <summary>
    /// "__Internal" is the DllImport library name Unity uses for native code linked statically into
    /// the app, as on iOS.
    /// </summary>
    public const string PLATFORM_DLL = "__Internal";
};

public enum ImageLoopType
{
    ONCE = 0,
    LOOP = 1,
    PINGPONG = 2,
};

public enum MusicPlayStatus
{
    NOT_READY = 0,
    READY = 1,
    PLAYING = 2,
    PAUSED = 3,
    STOP = 4,
};

public enum MusicType
{
    MUSICTYPE_NONE = 0,
    MUSICTYPE_DEFAULT = 1,
    MUSICTYPE_CUSTOM = 2,
};

public enum ThemeMode
{
    AR_MODE = 0,
    UnAR_MODE = 1,
};

public enum TouchType
{
    Model = 0,
    Theme = 1,
};

public enum TrackingStatus
{
    LOST = 0,
    TRACKING = 1,
};

public enum Widget_Type
{
    UNKNOW = 0,
    IMAGE = 1,
    GIFIMAGE = 2,
    VIDEO = 3,
    MODEL = 4,
    CUSTOM = 5,
    CUSTOM_SHAPE = 6,
    MUSIC = 7,
    PICTURE = 8,
    TEXTCONTROL = 9,
    SEQUENCE = 10,
    LIGHT = 11,
    PARTICLE = 12,
    REDPACKET = 13,
    ALPHA_VIDEO = 14,
};
