/*
 * Slides popup objects vertically with LeanTween over 0.4 seconds, switching the shared Container
 * and telling UIManager whether UI input is enabled. Show turns the container on before sliding
 * in. Hide and GotoMainMenu turn it off only when the slide out completes.
 */
using UnityEngine;
using System;

public class PopupRoot : MonoBehaviour
{
    public GameObject Container;

    public void Show(GameObject obj, bool isGamePaused = false, int overridePos = 0)
    {
        int posY = overridePos;
        // A paused game with no override places the popup at Y 45; an explicit non-zero
        // overridePos always wins.
        if (isGamePaused && overridePos == 0)
        {
            posY = 45;
        }

        Container.gameObject.SetActive(true);
        UIManager.Instance.PublishUIEnable(true);
        LeanTween.moveLocalY(obj, posY, 0.4f).setEase(LeanTweenType.easeOutBack);
    }

    public void Hide(GameObject obj, bool isUIEnabled = false, int overridePos = 0, int modifier = -1)
    {
        UIManager.Instance.PublishUIEnable(isUIEnabled);
        // With the default modifier -1 the target is one screen height below overridePos; the
        // overridable OnButtonsAnimFinished then switches the container off.
        LeanTween.moveLocalY(obj, overridePos + UIManager.screenHeight * modifier, 0.4f).setEase(LeanTweenType.easeInBack).setOnComplete(OnButtonsAnimFinished);
    }

    public void GotoMainMenu(GameObject obj, Action onComplete = null)
    {
        UIManager.Instance.PublishUIEnable(false);
        LeanTween.moveLocalY(obj, -UIManager.screenHeight, 0.4f).setEase(LeanTweenType.easeInBack).setOnComplete(() => 
        {
            Container.gameObject.SetActive(false);
            UIManager.Instance.ShowMainUI();
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    public void GotoMainMenu(GameObject[] objs, Action onComplete = null)
    {
        UIManager.Instance.PublishUIEnable(false);
        for (var i = 0; i < objs.Length - 1; i++)
        {
            LeanTween.moveLocalY(objs[i], -UIManager.screenHeight, 0.4f).setEase(LeanTweenType.easeInBack);
        }
        // Only the last object's tween carries the callback. All tweens share the 0.4 s duration,
        // so the callback fires as the group finishes. The array must hold at least one element.
        LeanTween.moveLocalY(objs[objs.Length - 1], -UIManager.screenHeight, 0.4f).setEase(LeanTweenType.easeInBack).setOnComplete(() => 
        {
            Container.gameObject.SetActive(false);
            UIManager.Instance.ShowMainUI();

            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    protected virtual void OnButtonsAnimFinished()
    {
        Container.gameObject.SetActive(false);
    }
}
