/*
 * Names the interface signals: play, back and pause clicks, trash-area drag and drop, save loading
 * and clean starts.
 */
namespace BrataRen.Framework.Bridge
{
    public enum UIEvent
    {
        PlayClicked,
        UIEnableChanged,
        EndGame,
        TrashEnter,
        TrashExit,
        TrashDrop,
        LoadFromSave,
        GameCleanStart,
        BackClicked,
        PauseClicked,
        PauseMenuDismissed
    }
}
