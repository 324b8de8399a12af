/*
 * A dialog of the GDPR canvas: GDPRDialogController hands itself to it and shows or hides it.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy.UI
{
    public interface IGDPRControllerAware
    {
        void SetGDPRDialogController(GDPRDialogController i_dialogController);

        GDPRDialogController GetGDPRDialogController();

        bool RequestShow(Dictionary<DialogOptions, object> options = null);

        bool RequestHide();

        GDPRDialogController.DialogType GetDialogType();

        void Retranslate();
    }
}
