using System;

namespace sollaza
{
    enum toolbarItemAction
    {
        Back,
        Save,
        Reset,
    }

    /// <summary>
    /// Front nine, back nine, total; same order as ParcoursType.
    /// </summary>
    enum parcours : int
    {
        Aller,
        Retour,
        Total,
    }

    enum gameType
    {
        Index,
        Level,
        GameTypeOutHalfCard = 3,
        GameTypeInHalfCard = 4,
        GameType18Holes = 5,
    }

    /// <summary>
    /// Formula stored in a friendly game's row: the server's "1" reads as stroke play, any other
    /// as Stableford.
    /// </summary>
    enum formulaSetting
    {
        FormulaStrokePlay = 1,
        FormulaStableford = 2,
    }

    enum buttons
    {
        aroundMe,
        myFavorites,
        search
    }

    public enum pageName
    {
        MyFriendlyGamePage,
        MySpace,
        Golfs
    }
}
