/*
 * Pre-loads glyphs into the font's texture in Awake, choosing sizes for the digit set, the general
 * character set and one fixed phrase by screen height. The last awakened component is kept as a
 * static Instance.
 */
using UnityEngine;

public class RequestFontCharacters : MonoBehaviour 
{
	public static RequestFontCharacters Instance;

	public Font font;
	public FontStyle style;

	static string numbers = "0123456789full:-";
	static string mainText = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789:!?;.,'+%&()=*<>|_-üğşçöÜĞŞİÇÖı";

	void Awake () 
	{
		Instance = this;

		if(font != null) 
		{
			// There are three height bands: up to 480, up to 1280, and above; a 1080-pixel-tall
			// screen takes the middle band.
			if(Screen.height <= 480) 
			{
				font.RequestCharactersInTexture(numbers, 26, style);
				font.RequestCharactersInTexture(mainText, 22, style);

				font.RequestCharactersInTexture("NewHighScore ", 40, style);
			}
			else if(Screen.height <= 1280) 
			{
				font.RequestCharactersInTexture(numbers, 64, style);
				font.RequestCharactersInTexture(numbers, 56, style);
				font.RequestCharactersInTexture(mainText, 34, style);

				font.RequestCharactersInTexture("NewHighScore ", 80, style);
			}
			else 
			{
				font.RequestCharactersInTexture(mainText, 100, style);
				font.RequestCharactersInTexture(numbers, 80, style);
				font.RequestCharactersInTexture(mainText, 60, style);
			}
		}
	}
}
