using UnityEngine;

// Kinds of chapter; the int is the index of ChapterView's card views
public enum ChapterType { ObjectCard, WordCard, Cartoon, Sentences }

// Where the cartoon guide stands
public enum CartoonPlace { Home, Game, SmallCase, LargeCase }

// Names of ZhugeCartoon's coroutines
public enum CartoonActions { IFlight, IWink, IBade, ISpeak, IDrink, IGoHome, IGoBack, IGoGame, IMotion }

public enum ORIENTATION { HORIZONTAL, VERTICAL }

public enum GestureDirection { None, Left, Right }

public enum Priority { Normal }

// The four operations; the names are also texture and sound names
public enum Operator { Plus, Minus, Multiple, Division }

public enum EaseType { linear, bounce, elastic, easeInBack, easeInOutQuad, easeInOutQuart, easeInOutQuint, easeInOutSine, easeOutCubic, easeOutExpo, easeOutQuint }

public delegate void Vector3_LerpDelegate(Vector3 value);

// A game module started with its chapter's and its own resources
public interface IGame
{
	void InitChapterInfo(int chapterId, CHResources chapterRes, CHResources gameRes);
}
