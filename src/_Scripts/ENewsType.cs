// The kinds of news (cNewsData.typ) that DialogNews shows; the same numbers as the news that
// the game sends (WrecksManager.NewsType): a friend's stage, and a friend who picked up your wreck
// and gave you an extra plane.
public enum ENewsType
{
	STAGE = 0,
	EXTRAPLANE = 1,
}
