/*
 * Fills one friend row in a score list with a name, a score string and an optional picture.
 * SetPicture can replace the picture later, for example once a texture finishes loading.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendScoreItem : MonoBehaviour
{
    public UnityEngine.UI.Text NameLabel;
    public Image Picture;
    public UnityEngine.UI.Text ScoreLabel;
    private long score;

    public void init(string name, string score, Texture2D texture)
    {
        // The picture is hidden first so that a null texture leaves no picture from an earlier use
        // visible.
        Picture.gameObject.SetActive(false);
        if (texture != null)
        {
            // The sprite covers the whole texture, with its pivot at the top-right corner.
            Picture.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(1, 1));
            Picture.gameObject.SetActive(true);
        }
        NameLabel.text = name;
        ScoreLabel.text = score;
    }

    public long GetScore()
    {
        return score;
    }

    public void SetPicture(Texture2D texture)
    {
        // Returns without acting if the picture reference is missing, for example when the row's
        // image has already been destroyed.
        if (Picture == null || Picture.gameObject == null)
        {
            return;
        }

        if (texture != null)
        {
            Picture.gameObject.SetActive(true);
            Picture.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(1, 1));
        }
        else
        {
            // Passing null hides the picture instead of keeping the old sprite.
            Picture.gameObject.SetActive(false);
        }
    }
}
