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
