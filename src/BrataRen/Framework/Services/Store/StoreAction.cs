/*
 * Events a store flow can report, from opening through purchase outcomes and restores.
 */
namespace BrataRen.Framework.Services.Store
{
    public enum StoreAction
    {
        STORE_OPEN,
        ITEM_CLICKED,
        CANCEL,
        FAIL,
        SUCCESS,
        STORE_CLOSE,
        RESTORE_SUCCESS,
        RESTORE_FAIL
    }
}
