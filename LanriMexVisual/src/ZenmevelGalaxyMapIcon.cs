/*
 * Updates a galaxy-map icon for one entity type. It picks team colors from the faction and creates
 * a gimbal sprite child on first use. Between StartChanges and EndChanges it sets the sprite's
 * tints, sprite boxes, selection flair, overlay and stack count. Fields remember the last team
 * colors and linked planet that were used.
 */
using UnityEngine;
using IxsaTia;
using IxsaTia.Sprites;
using LanriMex;
using Zenmevel.AIW2.External;

[System.Serializable]
public class ZenmevelGalaxyMapIcon : MonoBehaviour
{
    /// <summary>
    /// Tint multipliers: darkened keeps a quarter of each RGB channel and gray keeps 70%, while
    /// white leaves colors unchanged; alpha stays 1 in all three.
    /// </summary>
    public static Color darkenedColor = new Color(0.25f, 0.25f, 0.25f, 1);
    public static Color grayColor = new Color(0.7f, 0.7f, 0.7f, 1);
    public static Color whiteColor = new Color(1, 1, 1, 1);

    [System.NonSerialized]
    public ZenmevelGimbalSprite Icon; //The gimbal sprite handles all drawing, we just move the parent around
    public BoxCollider BoxColl; //used for interaction generally; meaningless without ZenmevelVisibilityCulling
    public GameEntity_Squad RelatedEntityOrNull;
    public GameEntityTypeData RelatedTypeData;

    [System.NonSerialized]
    public TeamColorDefinition LastKnownTeamCenterColor;
    [System.NonSerialized]
    public TeamColorDefinition LastKnownTeamBorderColor;
    [System.NonSerialized]
    public GalaxyMapPlanet LastKnownLinkedPlanet;
    public enum SelectedDrawType
    {
        NotSelected = 0
        ,AsPlanet = 1
        ,AsNormal = 2
    }

    public void UpdateValues(Faction FactionOrNull, int MarkLevelToDraw, SelectedDrawType SelectedType
                            , bool ShouldDrawAsDarkened, bool ShouldDrawAsLightGrayed, ZenmevelSprite OverridingSpriteIconOverlayOrNull
                            , int ControlGroupToDraw, int StackCountToDraw, GalaxyMapPlanet LinkedPlanet)
    {
        // A missing faction draws in white; a faction lacking either color is logged and the icon
        // is left unchanged.
        TeamColorDefinition TeamColor = FactionOrNull == null ? TeamColorDefinitionTable.White : FactionOrNull.TeamCenterColor;
        TeamColorDefinition BorderColor = FactionOrNull == null ? TeamColorDefinitionTable.White : FactionOrNull.TeamBorderColor;

        if (TeamColor == null || BorderColor == null)
        {
            ZenmevelDebugging.ZenmevelDebugLog("No teamcolor for " + ( FactionOrNull == null ? "NULL" : FactionOrNull.Type.ToString() ) + " index " + ( FactionOrNull == null ? "NULL" : FactionOrNull.FactionIndex.ToString() ), Verbosity.DoNotShow);
            return;
        }
        // Cached only after both colors are known, so a call that returns early keeps the previous
        // values.
        LastKnownTeamCenterColor = TeamColor;
        LastKnownTeamBorderColor = BorderColor;
        LastKnownLinkedPlanet = LinkedPlanet;

        // The sprite child is built on first use, and this object's own rotation is set only then.
        if (!Icon)
        {
            GameObject NewObj = Instantiate(ExternalVisualConstants.Instance.GimbalSpriteObject, this.transform, false);
            NewObj.transform.SetDefaultTRS();
            Icon = NewObj.GetComponent<ZenmevelGimbalSprite>();
            transform.localRotation = Quaternion.Euler( 0, 90, 90);
        }

        Icon.StartChanges();

        // Darkened and gray multiply together; e.g. a white team color that is both darkened and
        // grayed becomes 0.25 × 0.7 = 0.175 per channel.
        if (ShouldDrawAsDarkened)
        {
            if (ShouldDrawAsLightGrayed)
            {
                Icon.SetDiffuseIfNeeded(TeamColor.TeamColor * darkenedColor * grayColor);
                Icon.SetBorderDiffuseIfNeeded(BorderColor.TeamColor * darkenedColor * grayColor);
                Icon.SetOtherDiffuseIfNeeded(darkenedColor * grayColor);
            }
            else
            {
                Icon.SetDiffuseIfNeeded(TeamColor.TeamColor * darkenedColor);
                Icon.SetBorderDiffuseIfNeeded(BorderColor.TeamColor * darkenedColor);
                Icon.SetOtherDiffuseIfNeeded(darkenedColor);
            }
        }
        else
        {
            if (ShouldDrawAsLightGrayed)
            {
                Icon.SetDiffuseIfNeeded(TeamColor.TeamColor * grayColor);
                Icon.SetBorderDiffuseIfNeeded(BorderColor.TeamColor * grayColor);
                Icon.SetOtherDiffuseIfNeeded(grayColor);
            }
            else
            {
                Icon.SetDiffuseIfNeeded(TeamColor.TeamColor);
                Icon.SetBorderDiffuseIfNeeded(BorderColor.TeamColor);
                Icon.SetOtherDiffuseIfNeeded(whiteColor);
            }
        }
        // The main and border boxes always come from RelatedTypeData, whatever the selection or
        // overlay state.
        ZenmevelSprite SpriteIconWeWillBeUsing = this.RelatedTypeData.SpriteIcon;
        Icon.SetBoxMainIconIfNeeded(SpriteIconWeWillBeUsing.SpritePixelBox);
        SpriteIconWeWillBeUsing = this.RelatedTypeData.SpriteIconBorder;
        Icon.SetBoxBorderIfNeeded(SpriteIconWeWillBeUsing.SpritePixelBox);
        // AsNormal uses the standard selection flair and AsPlanet uses the planet one; NotSelected
        // hides the flair.
        if (SelectedType != SelectedDrawType.NotSelected)
        {
            if (SelectedType == SelectedDrawType.AsNormal)
            {
                SpriteIconWeWillBeUsing = ExternalVisualConstants.Instance.SpritesLarge.Sprite_Selected;
            }
            else
            {
                SpriteIconWeWillBeUsing = ExternalVisualConstants.Instance.SpritesLarge.Sprite_SelectedPlanet;
            }
            Icon.SetBoxFlairIfNeeded(SpriteIconWeWillBeUsing.SpritePixelBox);
            Icon.DrawFlair = true;
        }
        else
            Icon.DrawFlair = false;

        // Mark level and health bars are always turned off for this icon.
        Icon.DrawMarkLevel = false;
        Icon.DrawHealth_Small = false;
        Icon.DrawHealth_Large = false;


        // Overlay precedence: an override sprite wins. Otherwise the control-group number shows
        // only when the type has no overlay and the group is zero or more. Otherwise the type
        // overlay or a blank sprite is used. E.g. group 3 with a typed overlay still shows the
        // overlay.
        if (OverridingSpriteIconOverlayOrNull != null)
        {
            Icon.SetBoxOverlayIfNeeded( OverridingSpriteIconOverlayOrNull.SpritePixelBox );
        }
        else
        {
            if (RelatedTypeData.SpriteIconOverlay == null && ControlGroupToDraw >= 0)
            {
                Icon.SetBoxControlGroupForOverlayIfNeeded(ControlGroupToDraw);
            }
            else
            {
                Icon.SetBoxOverlayIfNeeded(
                                            ( RelatedTypeData.SpriteIconOverlay == null ? ExternalVisualConstants.Instance.Sprite_Blank : RelatedTypeData.SpriteIconOverlay )
                                            .SpritePixelBox );
            }
        }
        Icon.SetBoxStackCountIfNeeded(StackCountToDraw);

        // Closes the batch opened by StartChanges.
        Icon.EndChanges();
    }
}
