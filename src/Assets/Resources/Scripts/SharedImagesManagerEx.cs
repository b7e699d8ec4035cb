using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// This class handles all shared images (such as icons, screenshots, etc) among all screens
/// It holds references and handles unloading to prevent unnecesary RAM use
/// </summary>
public class SharedImagesManagerEx : MonoBehaviour
{
    /// <summary>
    /// Portrait sprites are matched by name prefix: a pilot name followed by this suffix, e.g. name
    /// "x" matches any sprite named "x_portrait...".
    /// </summary>
    private const string PilotPortraitPrefix = "_portrait";
    /// <summary>
    /// {0} is the pilot name passed to SetPilotFull, so "x" loads "pilots/x".
    /// </summary>
    private const string PilotsFullFormat = "pilots/{0}";  // {0} == pilot name
    /// <summary>
    /// Fallback full-body image, used when the named pilot has no image of its own.
    /// </summary>
    private const string PilotFullSiloFolderPart = "pilots/pilot_silo";

    private static SharedImagesManagerEx _instance = null;
    public static SharedImagesManagerEx Instance 
    { 
        get { return _instance; }
    }

    // My Shaders
    public Shader defensesShader;				// defense image shader
    public SpriteHolder[] speedUps;							// speedups collections of image and text prefab
    public SpriteHolder[] attackTypes;							// ATTACK TYPES sprites
    public SpriteHolder[] languages;							// LANGUAGE sprites
    public SpriteHolder   mentorIcon;							// mentor icon
    public Color[] colorsRank1;									// mentor icon background rank1 color
    public Color[] colorsRank2;									// mentor icon background rank2 color
    public Color[] colorsRank3;									// mentor icon background rank3 color
    public Color[] colorsRank4;									// mentor icon background rank4 color
    public SpriteHolder[] playerIcons;						// Player icons
    public SpriteHolder playerObmelor;							// Obmelor player icons
    public SpriteHolder[] flagSymbols;							// Flag symbols
    public SpriteHolder[] flagBackgroundSymbols; // Flag bg symbols
    public Color[] flagColors;									// Flag colors

    public SpriteHolder[] bossesPopup;						// bosses popup images
    public SpriteHolder[] goalsCommandersButtonIcons;			// goals commanders button icons
    public SpriteHolder[] modificationIcons;					// titan modification icons
    public SpriteHolder[] artifacts;							// artifacts icons
    public SpriteHolder fullStar;								// full star sprite
    public SpriteHolder halfStar;								// half star sprite
    public SpriteHolder[] statsIcon;							// stats icon collection
    public SpriteHolder[] levelPieceIcons;						// level pieces icon collection (bronze-silver-gold)

    // Managed references to load
    public SpriteHolder[] pilotPortaits_NEW;					// pilot portraits from new atlas, name starts with pilot file name
    public SpriteHolder[] defenses;							// defenses
    public SpriteHolder[] rankIcons;							// vets commander rank icons
    public SpriteHolder[] skills;								// skills
    public SpriteHolder[] classIcons;							// class icons
    public SpriteHolder[] newClassIcons;						// new class icons in 3.4
    public SpriteHolder[] buildingThumbs;						// level up buildings thumbs
    public GameObject     floatingText;							// prefab for the floating feedback text
    public GameObject     flotingResources;						// prefab for the floating feedback resources
    public TextAsset[]    initialTitanImages;					// textures for initial screen
    public Material       disabledUI;							// disabled UI
    public Shader         grayScaleShader;						// the grayscale shader
    public Shader         titansPopupShader;						// the titan popup shader
    public Shader         missingPartToonShader;					// missing piece toon effect
    public Shader         newPieceShader;							// applied on new pieces from research or unlock
    public Color          newPieceColor;							// new piece color

    public SpriteHolder[] tournamentStars;					// the tournament stars
    public SpriteHolder[] gameModesIcons;						// game modes icons

	// Misc
	public Material[] phantomMaterials;						// 4 phantom materials, used instead of creating a new one to not duplicate them when switching class in titan view
    public SpriteHolder UnknownPilotPortrait;					// should always exist, for deleted or non existing pilots

    public SpriteHolder[] forgeBackgrounds;					// forge icons
    public SpriteHolder[] forgeImages;						// forge icons
    public SpriteHolder[] miniForgeImages;					// forge icons

    /// <summary>
    /// Ons destroy.
    /// </summary>
    private void OnDestroy()
    {
        // Unload the resources
        fullStar = null;
        halfStar = null;
        flagColors = null;
        playerObmelor = null;
        colorsRank1 = null;
        colorsRank2 = null;
        colorsRank3 = null;
        colorsRank4 = null;
        floatingText = null;
        flotingResources = null;
        disabledUI = null;
        CleanUpUtils.CleanUp(ref attackTypes);
        CleanUpUtils.CleanUp(ref languages);
        CleanUpUtils.CleanUp(ref playerIcons);
        CleanUpUtils.CleanUp(ref flagSymbols);
        CleanUpUtils.CleanUp(ref flagBackgroundSymbols);
        CleanUpUtils.CleanUp(ref bossesPopup);
        CleanUpUtils.CleanUp(ref goalsCommandersButtonIcons);
        CleanUpUtils.CleanUp(ref modificationIcons);
        CleanUpUtils.CleanUp(ref statsIcon);
        CleanUpUtils.CleanUp(ref levelPieceIcons);
        CleanUpUtils.CleanUp(ref pilotPortaits_NEW);
        CleanUpUtils.CleanUp(ref defenses);
        CleanUpUtils.CleanUp(ref rankIcons);
        CleanUpUtils.CleanUp(ref skills);
        CleanUpUtils.CleanUp(ref classIcons);
        CleanUpUtils.CleanUp(ref newClassIcons);
        CleanUpUtils.CleanUp(ref buildingThumbs);
        CleanUpUtils.CleanUp(ref initialTitanImages);
        CleanUpUtils.CleanUp(ref tournamentStars);
        CleanUpUtils.CleanUp(ref gameModesIcons);
        CleanUpUtils.CleanUp(ref forgeBackgrounds);
        CleanUpUtils.CleanUp(ref forgeImages);
        CleanUpUtils.CleanUp(ref miniForgeImages);

        // Only clear the static reference if it still points here. A newer instance that has
        // already run Start must not be unregistered by an older one being destroyed.
        if(_instance == this)
        {
            _instance = null;
        }
    }

    private void Start()
    {
        // Instance is only set in Start. Code that reads Instance from another object's Awake, or
        // before this object's first frame, gets null.
        _instance = this;
    }



    /// <summary>
    /// Returns the attack type sprite asked
    /// </summary>
    public Sprite GetAttackType( string t )
    {
        // t must not be null. Matching ignores case. NONE and any unknown name both return null.
        switch( t.ToUpper() )
        {
            case "ENERGY": return attackTypes[0].Sprite;
            case "BALISTIC": return attackTypes[1].Sprite;
            case "BONUS": return attackTypes[2].Sprite;
            case "NONE": return null;
        }
        return null;
    }

    /// <summary>
    /// Gets the boss image.
    /// </summary>
    /// <returns>The boss image.</returns>
    /// <param name="boosId">Boss identifier.</param>
    public Sprite GetBossImage( int boosId )
    {
        // Boss ids are 1-based, so id 1 uses index 0.
        return bossesPopup[boosId - 1].Sprite;
    }

    /// <summary>
    /// Gets the modification icon.
    /// </summary>
    /// <returns>The modification icon.</returns>
    /// <param name="mod">Modifier.</param>
    public Sprite GetModificationIcon( TitanPartModification mod )
    {
        // The enum value is used directly as the array index, so the inspector order must follow
        // the TitanPartModification order.
        return modificationIcons[ ( int )mod ].Sprite;
    }

    /// <summary>
    /// Gets the artifact icon.
    /// </summary>
    /// <returns>The artifact icon.</returns>
    /// <param name="rarity">Rarity.</param>
    public Sprite GetArtifactIcon( ArtifactRarity rarity )
    {
        return artifacts[ ( int )rarity ].Sprite;
    }

    /// <summary>
    /// Gets the artifact icon.
    /// </summary>
    /// <returns>The artifact icon.</returns>
    /// <param name="artifact">Artifact.</param>
    public Sprite GetArtifactIcon( string artifact )
    {
        // The string is upper-cased before parsing, so only enum member names that are fully upper
        // case can match. Enum.Parse throws ArgumentException when nothing matches.
        ArtifactRarity rarity = ( ArtifactRarity )System.Enum.Parse( typeof( ArtifactRarity ), artifact.ToString().ToUpper() );
        return GetArtifactIcon( rarity );
    }

    /// <summary>
    /// Gets the stat icon.
    /// </summary>
    /// <returns>The stat icon.</returns>
    /// <param name="stat">Stat.</param>
    public Sprite GetStatIcon( TitanStatsType stat )
    {
        // The enum value is used directly as the array index, so statsIcon must be ordered like
        // TitanStatsType.
        return statsIcon[ ( int )stat ].Sprite;
    }

    /// <summary>
    /// Gets the piece level icon.
    /// </summary>
    /// <returns>The piece level icon.</returns>
    /// <param name="level">Level.</param>
    public Sprite GetPieceLevelIcon( int level )
    {
        // Any level above the array length falls back to the third icon, index 2. Levels are
        // 1-based, so level 1 gives index 0 and level 0 or below is out of range.
        if( level > levelPieceIcons.Length )
        {
            return levelPieceIcons[ 2 ].Sprite;
        }
        // Level 1 maps to index 0, level 3 to index 2.
        return levelPieceIcons[ level - 1 ].Sprite;
    }

    public Sprite GetPilotPhotoCard(string name)
    {
        // new for 3.0 cards. No borders are needed
        return GetPilotPhoto(name);
    }

    /// <summary>
    /// Gets the pilot photo.
    /// </summary>
    /// <returns>The pilot photo.</returns>
    /// <param name="name">Name.</param>
    public Sprite GetPilotPhoto(string name)
    {
        // The first sprite in array order whose name starts with the prefix wins. Two portraits
        // sharing a prefix therefore depend on inspector order.
        var portraitPreFix = name + PilotPortraitPrefix;
        for(int i = 0, iMax = pilotPortaits_NEW.Length; i < iMax; ++i)
        {
            if(pilotPortaits_NEW[i].name.StartsWith(portraitPreFix))
            {
                return pilotPortaits_NEW[i].Sprite;
            }
        }

        // Unknown or deleted pilots get this portrait, so it has to be assigned in the inspector.
        return UnknownPilotPortrait.Sprite;
    }

    /// <summary>
    /// Sets the full pilot image.
    /// </summary>
    /// <param name="img">Target image.</param>
    /// <param name="pilot">Pilot name.</param>
    public void SetPilotFull( Image img, string pilot, bool forTutorial = false )
    {
        // on pause the sprite dissapears
        if(img.sprite != null)
        {
            // The old texture is unloaded before the new sprite is loaded, so the previous full
            // image does not stay in memory alongside the new one.
            Resources.UnloadAsset(img.sprite.texture);
            img.sprite = null;
        }

        Sprite s = GenericSingleton<CachingLoader>.Instance.LoadFromAtlasOrDirect(string.Format(PilotsFullFormat, pilot), true);
        if(s == null)
        {
            // The fallback applies when no image exists for this pilot name, so img always gets
            // the silo image rather than staying empty.
            s = GenericSingleton<CachingLoader>.Instance.LoadFromAtlasOrDirect(PilotFullSiloFolderPart, true);
        }

        img.sprite = s;
    }

    /// <summary>
    /// Returns a defense icon from its code name
    /// Can partilly match code name -> mineField contains mineField_th1 for ex
    /// </summary>
    /// <returns>The defense icon.</returns>
    /// <param name="name">Name.</param>
    public Sprite GetDefenseIcon( string name )
    {
        // Several defense IDs share one icon slot, for example 8 and 20 both use slot 5 and 14 and
        // 23 both use slot 7. IDs not listed here, and 1, 15 and 16, return null, so callers must
        // handle a null sprite.
        switch( DefenseEditorManager.getDefenseIDBasedOnName( name ) )
        {
            case 4: return defenses[ 0 ].Sprite;	// crawler_mine
            case 2: return defenses[ 1 ].Sprite;	// flak_turret
            case 3: return defenses[ 2 ].Sprite;	// gatling_turret
            case 9: return defenses[ 3 ].Sprite;	// long_range
            case 10: return defenses[ 4 ].Sprite;	// plasma_cannon
            case 8: return defenses[ 5 ].Sprite;	// seekerRocket_Level1
            case 13: return defenses[ 6 ].Sprite;	// sniper_turret
            case 14: return defenses[ 7 ].Sprite;	// teslaCoil_Level1
            case 23: return defenses[ 7 ].Sprite;

            case 15: return null;	//black_hole
            case 1: return null;	//charge_mine
            case 16: return null;	//vortex_mine

            // new ones
            case 19: return defenses[ 0 ].Sprite;	// crawler_mine
            case 17: return defenses[ 1 ].Sprite;	// flak_turret
            case 18: return defenses[ 2 ].Sprite;	// gatling_turret
            case 21:
            case 22: return defenses[ 3 ].Sprite;	// long_range
            case 20: return defenses[ 5 ].Sprite;	// seekerRocket_Level1
        }
        
        return null;
    }

    /// <summary>
    /// Returns a skill icon from its code name
    /// </summary>
    /// <returns>The skill icon.</returns>
    /// <param name="name">Name.</param>
    public Sprite GetSkillIcon( string name )
    {
        return skills[ SkillsManager.GetSkillIDBasedOnName( name ) ].Sprite;
    }

    /// <summary>
    /// Returns a skill icon from its ID
    /// </summary>
    /// <returns>The skill icon.</returns>
    /// <param name="skillId">Skill identifier.</param>
    public Sprite GetSkillIcon( int skillId )
    {
        return skills[ skillId ].Sprite;
    }

    /// <summary>
    /// Gets the rank icon.
    /// </summary>
    /// <returns>The rank icon.</returns>
    /// <param name="rank">Rank.</param>
    public Sprite GetRankIcon( int rank )
    {
        // Ranks are 1-based, so rank 1 uses index 0.
        return rankIcons[ rank - 1 ].Sprite;
    }

    /// <summary>
    /// Gets the class icon by class
    /// </summary>
    /// <returns>The class icon.</returns>
    /// <param name="tc">Tc.</param>
    public Sprite GetClassIcon( string tc )
    {
        // Only the first four TitanClass values are compared, case-insensitively. Any other name
        // returns null, and a null tc throws.
        for( int i = 0; i < 4; i++ )
        {
            if( tc.ToLower() == ( ( TitanClass )i ).ToString().ToLower() )
            {
                return GetClassIcon( ( TitanClass )i );
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the class icon by class
    /// </summary>
    /// <returns>The class icon.</returns>
    /// <param name="tc">Tc.</param>
    public Sprite GetClassIcon( TitanClass tc )
    {
        // Indexed by enum value, so classIcons must be ordered like TitanClass.
        return classIcons[ ( int )tc ].Sprite;
    }

    public Sprite GetNewClassIcon( TitanClass tc )
    {
        return newClassIcons[ ( int )tc ].Sprite;
    }

    /// <summary>
    /// Gets the level building thumb.
    /// </summary>
    /// <returns>The level building thumb.</returns>
    /// <param name="b">The building name.</param>
    public Sprite GetLevelBuildingThumb( string b )
    {
        // Building names must match exactly, including case. Any other name returns null.
        switch( b )
        {
            case "main_base": return buildingThumbs[ 0 ].Sprite;
            case "extractor_t": return buildingThumbs[ 1 ].Sprite;
            case "extractor_u": return buildingThumbs[ 2 ].Sprite;
            case "hangar": return buildingThumbs[ 3 ].Sprite;
            case "alliance": return buildingThumbs[ 4 ].Sprite;
            case "defense": return buildingThumbs[ 5 ].Sprite;
        }

        return null;
    }

    public Material GetPhantomMaterial(TitanClass tc)
    {
        // lazy load phantom materials
        if(phantomMaterials == null || phantomMaterials.Length == 0 || phantomMaterials[0] == null)
        {
            phantomMaterials = new Material[4];

            for(int i = 0; i < 4; i++)
            {
                TitanClass c = ( TitanClass )i;
                // For example, a class whose name is X loads from Materials/Phantom/PhantomX.
                string materialPath = string.Format("Materials/Phantom/Phantom{0}", c.ToString());
                Material mat = GenericSingleton<CachingLoader>.Instance.Load<Material>(materialPath);
                phantomMaterials[i] = mat;
            }
        }

        // This assumes TitanClass values run from 0 to 3, matching the four entries filled above.
        return phantomMaterials[(int)tc];
    }

    /// <summary>
    /// Gets the player icon.
    /// </summary>
    /// <returns>The player icon.</returns>
    /// <param name="id">Identifier.</param>
    public Sprite GetPlayerIcon( int id )
    {
        return playerIcons[ id ].Sprite;
    }

    /// <summary>
    /// Gets the obmelor player icon.
    /// </summary>
    /// <returns>The obmelor player icon.</returns>
    public Sprite GetObmelorPlayerIcon()
    {
        return playerObmelor.Sprite;
    }

    /// <summary>
    /// Gets the language sprite.
    /// </summary>
    /// <returns>The language sprite.</returns>
    /// <param name="id">Identifier.</param>
    public Sprite GetLanguageSprite( int id )
    {
        return languages[ id ].Sprite;
    }

    /// <summary>
    /// Gets the flag symbol.
    /// </summary>
    /// <returns>The flag symbol.</returns>
    /// <param name="id">Identifier.</param>
    public Sprite GetFlagSymbol( int id )
    {
        return flagSymbols[ id ].SpriteDirect;
    }

    /// <summary>
    /// Gets the flag background symbol.
    /// </summary>
    /// <returns>The flag background symbol.</returns>
    /// <param name="id">Identifier.</param>
    public Sprite GetFlagBackgroundSymbol( int id )
    {
        return flagBackgroundSymbols[ id ].SpriteDirect;
    }

    public Sprite GetSkillSprite( int id )
    {
        return skills[ id ].Sprite;
    }

    /// <summary>
    /// Gets the game modifier icon.
    /// </summary>
    /// <returns>The game modifier icon.</returns>
    /// <param name="id">Identifier.</param>
    public Sprite GetGameModIcon( int id )
    {
        return this.gameModesIcons[ id ].Sprite;
    }

    /// <summary>
    /// Gets first speed up
    /// </summary>
    /// <returns>The speed up sprite.</returns>
    /// <param name="id">Identifier.</param>
    public Sprite GetSpeedUpSprite( int id )
    {
        return this.speedUps[ id ].Sprite;
    }

    /// <summary>
    /// Gets the half star sprite.
    /// </summary>
    /// <returns>The half star sprite.</returns>
    public Sprite GetHalfStarSprite()
    {
        return this.halfStar.Sprite;
    }

    /// <summary>
    /// Gets the full star sprite.
    /// </summary>
    /// <returns>The full star sprite.</returns>
    public Sprite GetFullStarSprite()
    {
        return this.fullStar.Sprite;
    }

    /// <summary>
    /// Gets the tournament star sprite.
    /// </summary>
    /// <returns>The tournament star sprite.</returns>
    /// <param name="id">Identifier.</param>
    public Sprite GetTournamentStarSprite( int id )
    {
        return this.tournamentStars[ id ].Sprite;
    }

    /// <summary>
    /// Gets the forge background
    /// </summary>
    /// <returns>The forge background.</returns>
    /// <param name="id">Index.</param>
    public Sprite GetForgeBackground( int id )
    {
        return this.forgeBackgrounds[ id ].Sprite;
    }

    /// <summary>
    /// Gets the forge image.
    /// </summary>
    /// <returns>The forge image.</returns>
    /// <param name="id">Index.</param>
    public Sprite GetForgeImage( int id )
    {
        return this.forgeImages[ id ].Sprite;
    }

    /// <summary>
    /// Gets the mini forge image.
    /// </summary>
    /// <returns>The mini forge image.</returns>
    /// <param name="id">Index.</param>
    public Sprite GetMiniForgeImage( int id )
    {
        return this.miniForgeImages[ id ].Sprite;
    }
}
