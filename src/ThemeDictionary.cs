/*
 * Holds one theme's look as data on a Unity component: background and capture-canvas prefabs, a
 * sprite for each block shape plus the grid base, and a long set of Color32 values exposed as
 * public fields for other code to read. The initializers are only defaults, because Unity
 * serializes public fields and values saved on a scene or prefab instance replace them. The only
 * logic is GetSprite, which maps a piece Type to its block sprite, and GetBaseSprite, which hands
 * back the grid tile.
 */
using System;

using Assets.Scripts.Game.Component.Blocks;
using Type = Assets.Scripts.Game.Component.Blocks.Type;

using UnityEngine;

public class ThemeDictionary : MonoBehaviour
{
	/// <summary>
	/// Prefab references stay null unless set in the inspector, and nothing in this class
	/// instantiates them.
	/// </summary>
	public GameObject BackgroundPrefab;
	public GameObject GIFCanvasPrefab;
	public GameObject ScreenshotCanvasPrefab;

	public Sprite BackgroundImageSprite;
	public Sprite BackgroundTileSprite;

	/// <summary>
	/// GetSprite reaches the block sprites, but it never returns BLOCK_STROKE or Logo, so those two
	/// are read only as fields.
	/// </summary>
	public Sprite BLOCK_Single;
	public Sprite BLOCK_LongWedge;
	public Sprite BLOCK_Fatboy;
	public Sprite BLOCK_Quad;
	public Sprite BLOCK_ShortWedge;
	public Sprite BLOCK_3long;
	public Sprite BLOCK_4long;
	public Sprite BLOCK_5long;
	public Sprite BLOCK_2long;
	public Sprite BLOCK_STROKE;
	public Sprite GRID_BASE;
	public Sprite Logo;

	/// <summary>
	/// Each Color32 takes red, green, blue and alpha in 0–255, and alpha 255 is fully opaque, so
	/// most defaults here draw solid.
	/// </summary>
	public Color32 MainMenuPlayIconColor = new Color32(255, 255, 255, 255);

	public Color32 MainMenuPlayButtonUp = new Color32(152, 220, 85, 255);
	public Color32 MainMenuPlayButtonDown = new Color32(106, 172, 42, 255);

	public Color32 MainMenuFacebookButtonUp = new Color32(126, 142, 213, 255);
	public Color32 MainMenuFacebookButtonDown = new Color32(94, 110, 193, 255);

	public Color32 MainMenuRateButtonUp = new Color32(237, 149, 74, 255);
	public Color32 MainMenuRateButtonDown = new Color32(216, 125, 49, 255);

	public Color32 MainMenuRemoveAdButtonIconColor = new Color32(255, 255, 255, 255);
	public Color32 MainMenuRemoveAdButtonUp = new Color32(52, 198, 158, 255);
	public Color32 MainMenuRemoveAdButtonDown = new Color32(10, 169, 125, 255);

	/// <summary>
	/// With alpha 0, the Up default is fully transparent, so the button shows no fill until the
	/// opaque Down colour applies.
	/// </summary>
	public Color32 MainMenuSettingsButtonUp = new Color32(255, 255, 255, 0);
	public Color32 MainMenuSettingsButtonDown = new Color32(139, 223, 255, 255);
	public Color32 MainMenuSettingsIcon = new Color32(92, 190, 228, 255);

	/// <summary>
	/// The RGB matches SettingsMenuBackground (92,190,228), but alpha 0 hides it in the Up state,
	/// following the same pattern as the settings button above.
	/// </summary>
	public Color32 MainMenuSettingsCloseButtonUp = new Color32(92, 190, 228, 0);
	public Color32 MainMenuSettingsCloseButtonDown = new Color32(139, 223, 255, 255);

	/// <summary>
	/// The Up and Down defaults are identical, so the theme button shows no change between states
	/// unless a theme overrides one of them.
	/// </summary>
	public Color32 MainMenuThemeButtonUp = new Color32(114, 114, 114, 255);
	public Color32 MainMenuThemeButtonDown = new Color32(114, 114, 114, 255);

	public Color32 SettingsMenuButtonUp = new Color32(255, 255, 255, 255);
	public Color32 SettingsMenuButtonDown = new Color32(139, 223, 255, 255);
	public Color32 SettingsMenuIcon = new Color32(92, 189, 227, 255);

	public Color32 SettingsMenuBackground = new Color32(92, 190, 228, 255);

	public Color32 FriendsListBackground = new Color32(126, 142, 213, 255);

	public Color32 MainMenuScoreCupIcon = new Color32(92, 190, 228, 255);
	public Color32 MainMenuScoreTextColor = new Color32(92, 190, 228, 255);

	public Color32 InGameCurrentScoreTextColor = new Color32(152, 220, 85, 255);
	public Color32 InGameTopScoreTextColor = new Color32(92, 190, 228, 255);

	public Color32 PauseMenuScoreBackground = new Color32(92, 190, 228, 255);

	public Color32 PauseMenuHomeButtonIconColor = new Color32(255, 255, 255, 255);
	public Color32 PauseMenuHomeButtonUp = new Color32(222, 110, 95, 255);
	public Color32 PauseMenuHomeButtonDown = new Color32(195, 75, 59, 255);

	public Color32 PauseMenuRestartButtonIconColor = new Color32(255, 255, 255, 255);
	public Color32 PauseMenuRestartButtonUp = new Color32(237, 149, 73, 255);
	public Color32 PauseMenuRestartButtonDown = new Color32(212, 124, 50, 255);

	public Color32 PauseMenuSFXButtonIconColor = new Color32(255, 198, 62, 255);
	public Color32 PauseMenuSFXButtonUp = new Color32(255, 198, 62, 255);
	public Color32 PauseMenuSFXButtonDown = new Color32(206, 150, 18, 255);

	public Color32 PauseMenuPlayButtonUp = new Color32(152, 220, 85, 255);
	public Color32 PauseMenuPlayButtonDown = new Color32(106, 174, 40, 255);

	/// <summary>
	/// Alpha 170 of 255 leaves the Up state about two-thirds opaque (170/255 ≈ 0.67), while the
	/// Down colour is fully opaque.
	/// </summary>
	public Color32 PauseMenuRemoveAdsButtonUp = new Color32(52, 198, 158, 170);
	public Color32 PauseMenuRemoveAdsButtonDown = new Color32(10, 169, 125, 255);

	public Color32 PauseMenuHideGameOverButtonUp = new Color32(126, 142, 213, 170);
	public Color32 PauseMenuHideGameOverButtonDown = new Color32(70, 89, 172, 255);

	public Color32 pauseMenuThemeButtonUpColor = new Color32(237, 149, 73, 255);
	public Color32 pauseMenuThemeButtonDownColor = new Color32(206, 118, 44, 255);

	/// <summary>
	/// All six share the same pure-green default, so these buttons differ only when a theme sets
	/// them.
	/// </summary>
	public Color32 PauseMenuRateButtonBgUpColor = new Color32(0, 255, 0, 255);
	public Color32 PauseMenuRateButtonBgDownColor = new Color32(0, 255, 0, 255);
	public Color32 PauseMenuSharePictureButtonBgUpColor = new Color32(0, 255, 0, 255);
	public Color32 PauseMenuSharePictureButtonBgDownColor = new Color32(0, 255, 0, 255);
	public Color32 PauseMenuShareGifButtonBgUpColor = new Color32(0, 255, 0, 255);
	public Color32 PauseMenuShareGifButtonBgDownColor = new Color32(0, 255, 0, 255);
	public Color32 PauseMenuShareIconColor = new Color32(255, 255, 255, 255);

	public Color32 RemoveAdsPriceButtonButtonUp = new Color32(222, 110, 95, 255);
	public Color32 RemoveAdsPriceButtonButtonDown = new Color32(195, 75, 59, 255);

	public Color32 RemoveAdsHomeButtonIconColor = new Color32(255, 255, 255, 255);
	public Color32 RemoveAdsHomeButtonUp = new Color32(152, 220, 85, 255);
	public Color32 RemoveAdsHomeButtonDown = new Color32(106, 172, 42, 255);

	public Color32 RemoveAdsAcceptButtonIconColor = new Color32(255, 255, 255, 255);
	public Color32 RemoveAdsAcceptButtonUp = new Color32(255, 198, 62, 255);
	public Color32 RemoveAdsAcceptButtonDown = new Color32(206, 150, 18, 255);
	/// <summary>
	/// The Disabled default equals the Down colour (206,150,18), so a disabled accept button
	/// matches the pressed look unless a theme overrides it.
	/// </summary>
	public Color32 RemoveAdsAcceptButtonDisabled = new Color32(206, 150, 18, 255);

	public Color32 ShareGIFContainerBackgroundColor = new Color32(112, 195, 222, 255);

	public Color32 ShareGIFPercentageTextColor = new Color32(255, 255, 255, 255);

	public Color32 ShareGIFFacebookButtonUpColor = new Color32(58, 87, 149, 255);
	public Color32 ShareGIFFacebookButtonDownColor = new Color32(58, 87, 149, 255);
	/// <summary>
	/// The GIF and picture panels use the same grey Disabled default, 80,80,80, for all three share
	/// buttons.
	/// </summary>
	public Color32 ShareGIFFacebookButtonDisabledColor = new Color32(80, 80, 80, 255);

	public Color32 ShareGIFTwitterButtonUpColor = new Color32(75, 187, 198, 255);
	public Color32 ShareGIFTwitterButtonDownColor = new Color32(75, 187, 198, 255);
	public Color32 ShareGIFTwitterButtonDisabledColor = new Color32(80, 80, 80, 255);

	public Color32 ShareGIFNativeShareButtonUpColor = new Color32(90, 200, 100, 255);
	public Color32 ShareGIFNativeShareButtonDownColor = new Color32(70, 150, 80, 255);
	public Color32 ShareGIFNativeShareButtonDisabledColor = new Color32(80, 80, 80, 255);

	public Color32 ShareGIFCloseButtonUpColor = new Color32(200, 100, 100, 255);
	public Color32 ShareGIFCloseButtonDownColor = new Color32(200, 100, 100, 255);

	public Color32 SharePictureContainerBackgroundColor = new Color32(112, 195, 222, 255);

	public Color32 SharePictureFacebookButtonUpColor = new Color32(58, 87, 149, 255);
	public Color32 SharePictureFacebookButtonDownColor = new Color32(58, 87, 149, 255);
	public Color32 SharePictureFacebookButtonDisabledColor = new Color32(80, 80, 80, 255);

	public Color32 SharePictureTwitterButtonUpColor = new Color32(75, 187, 198, 255);
	public Color32 SharePictureTwitterButtonDownColor = new Color32(75, 187, 198, 255);
	public Color32 SharePictureTwitterButtonDisabledColor = new Color32(80, 80, 80, 255);

	public Color32 SharePictureNativeShareButtonUpColor = new Color32(90, 200, 100, 255);
	public Color32 SharePictureNativeShareButtonDownColor = new Color32(70, 150, 80, 255);
	public Color32 SharePictureNativeShareButtonDisabledColor = new Color32(80, 80, 80, 255);

	public Color32 SharePictureCloseButtonUpColor = new Color32(200, 100, 100, 255);
	public Color32 SharePictureCloseButtonDownColor = new Color32(200, 100, 100, 255);

	/// <summary>
	/// This is transparent black: alpha 0 makes the background invisible until the Over colour
	/// takes over.
	/// </summary>
	public Color32 TrashButtonBGColor = new Color32(0, 0, 0, 0);
	public Color32 TrashButtonOverBGColor = new Color32(240, 200, 160, 255);
	public Color32 TrashButtonTrashIconColor = new Color32(0, 0, 0, 255);
	public Color32 TrashButtonOverTrashIconColor = new Color32(255, 255, 255, 255);
	public Color32 TrashButtonTextColor = new Color32(0, 0, 0, 255);
	public Color32 TrashButtonOverTextColor = new Color32(255, 255, 255, 255);
	public Color32 TrashButtonPlayIconColor = new Color32(0, 0, 0, 255);
	public Color32 TrashButtonOverPlayIconColor = new Color32(255, 255, 255, 255);

	public Color32 TrashTutorialBGColor = new Color32(40, 145, 200, 255);
	/// <summary>
	/// Alpha 127 draws both tutorial images at about half opacity (127/255 ≈ 0.5).
	/// </summary>
	public Color32 TrashTutorialImage1Color = new Color32(255, 255, 255, 127);
	public Color32 TrashTutorialImage2Color = new Color32(255, 255, 255, 127);

	/// <summary>
	/// The main background defaults to opaque white, and grid cells default to a slightly darker
	/// grey, 225 per channel.
	/// </summary>
	public Color32 mainBgColor = new Color32(255, 255, 255, 255);
	public Color32 gridCubeColor = new Color32(225, 225, 225, 255);

	public Color32 pauseButtonIconColor = new Color32(255, 255, 255, 255);
	/// <summary>
	/// The Up default is transparent, so only the Down colour shows a fill.
	/// </summary>
	public Color32 pauseButtonUpColor = new Color32(0, 0, 0, 0);
	public Color32 pauseButtonDownColor = new Color32(241, 201, 163, 255);

	/// <summary>
	/// Alpha 125 keeps the popup panel roughly half see-through (125/255 ≈ 0.49).
	/// </summary>
	public Color32 popupPanelBgColor = new Color32(255, 255, 255, 125);
	public Color32 GenericPopupCloseButtonUpColor = new Color32(255, 255, 255, 255);
	public Color32 GenericPopupCloseButtonDownColor = new Color32(255, 255, 255, 255);
	public Color32 GenericPopupLinkButtonUpColor = new Color32(255, 255, 255, 255);
	public Color32 GenericPopupLinkButtonDownColor = new Color32(255, 255, 255, 255);
	public Color32 GenericPopupTextColor = new Color32(255, 255, 255, 255);
	public Color32 GenericPopupTextBackgroundColor = new Color32(255, 255, 255, 255);

	public Color32 RewardedVideoButtonUpColor = new Color32(255, 255, 255, 255);
	public Color32 RewardedVideoButtonDownColor = new Color32(255, 255, 255, 255);
	public Color32 RewardedVideoButtonIconColor = new Color32(255, 255, 255, 255);
	public Color32 RewardedVideoButtonStarIconColor = new Color32(255, 255, 255, 255);
	public Color32 RewardedVideoButtonTextColor = new Color32(255, 255, 255, 255);

	public Color32 StarColor = new Color32(255, 255, 255, 255);
	public Color32 StarAnimationStarColor = new Color32(255, 255, 255, 255);
	public Color32 StarAnimationParticleColor = new Color32(255, 255, 255, 255);

	/// <summary>
	/// Every default in this last block is opaque white, so these elements take their look from the
	/// sprites until a theme sets a tint.
	/// </summary>
	public Color32 StrokeColor = new Color32(255, 255, 255, 255);

	/// <summary>
	/// Returns GRID_BASE whatever piece is involved, unchecked, so the result is null if the field
	/// was never assigned.
	/// </summary>
	public Sprite GetBaseSprite()
	{
		return GRID_BASE;
	}

	/// <summary>
	/// Type here is the piece enum whose members are named Piece_, not System.Type. Each listed
	/// value returns its sprite field as is, with no null check, so an unassigned sprite comes back
	/// null instead of throwing. For example, Type.Piece_2x2 matches its case and returns
	/// BLOCK_Quad.
	/// </summary>
	public Sprite GetSprite( Type type )
	{
		switch ( type )
		{
			case Type.Piece_4x1:
				return BLOCK_4long;
			case Type.Piece_ShortCorner:
				return BLOCK_ShortWedge;
			case Type.Piece_2x1:
				return BLOCK_2long;
			case Type.Piece_2x2:
				return BLOCK_Quad;
			// The names don't line up: the 3x3 piece uses the Fatboy sprite.
			case Type.Piece_3x3:
				return BLOCK_Fatboy;
			case Type.Piece_5x1:
				return BLOCK_5long;
			// LongCorner maps to LongWedge, just as ShortCorner above maps to ShortWedge.
			case Type.Piece_LongCorner:
				return BLOCK_LongWedge;
			case Type.Piece_1x1:
				return BLOCK_Single;
			case Type.Piece_3x1:
				return BLOCK_3long;
		}
		// This line is reached only by a Type value with no case above, such as a later enum
		// member or a cast integer. The exception carries that value, so the caller sees which
		// piece lacked a sprite.
		throw new ArgumentOutOfRangeException(nameof(type), type, null);
	}
}
