/*
 * Sets up a level or world entry in a selection scene from the progress data that GameManager
 * holds, then shows it as locked or unlocked. Awake does all the work once: it finds child objects
 * by exact name, fills their labels and crystal colours, and renames and configures the child
 * StartPosition. world and level are one-based and are converted to zero-based indices for every
 * GameManager lookup. UnlockLevel and LockLevel are public so that other code can change the state
 * later, for example to play the unlock visibly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelector : MonoBehaviour
{
	// =================================
	// PUBLIC:
	// =================================
	public bool loadWorld = false;
	public bool shrinkAndMovePlayers = false;

	// =================================
	// PRIVATE:
	// =================================
	private Text levelNumberText;
	private Text levelNameText;
	private Text coinsBestText;
	private Text coinsRequiredText;

	private Image imageCrystalA;
	private Image imageCrystalB;
	private Image imageCrystalC;

	public Canvas canvasLocked;
	public Canvas canvasUnlocked;

	public int world = 1;
	public int level = 1;

	void Awake()
	{
		// Without a GameManager instance nothing is set up, and the component stays enabled.
		if (!GameManager.instance)
		{
			 return;
		}
	
		enabled = false;
	
		// Unity's child-component searches below skip inactive objects by default, so these
		// children are activated first to make their components findable.
		Transform blockLevelWrap = transform.Find("Block_LevelWrap");
	
		if (blockLevelWrap)
		{
			blockLevelWrap.gameObject.SetActive(true);
		}
	
		Transform canvasLockedItem = transform.Find("Canvas_Locked");
		if (canvasLockedItem)
		{
			canvasLockedItem.gameObject.SetActive(true);
		}
	
		// Only the first StartPosition found among the children is configured.
		StartPosition startPosition = GetComponentInChildren<StartPosition>();
		if (startPosition)
		{
			// ATTN: generate the level number to display in editor:
			int levelNumber = 0;
			if (loadWorld)
			{
				if (level == 0)
				{
					// For example, with world 2, level 0 and five levels in world 2, the object is
					// named "StartPosition_6"; any other level value on a world entry gives 0.
					levelNumber = GameManager.instance.GetWorldInformation(world - 1).numLevels + 1;
				}
				else
				{
					levelNumber = 0;
				}
			}
			else
			{
				levelNumber = level;
			}
			startPosition.gameObject.name = "StartPosition_" + levelNumber;
	
			// ATTN: convert the start position:
			startPosition.worldIndex = world;
			startPosition.levelIndex = level;
			// The StartPosition gets world and level exactly as set here, with continueIndex fixed
			// at -1.
			startPosition.continueIndex = -1;
		}
		else
		{
			Debug.Log("WARNING: LevelSelector: no StartPosition found!");
		}
	
		// Matching is by exact object name, and if two children share a name the later one in
		// search order wins.
		Text[] textComponents = GetComponentsInChildren<Text>();
		for (int i = 0; i < textComponents.Length; i++)
		{
			if (textComponents[i].name == "Text_LevelNumber")
			{
				levelNumberText = textComponents[i];
			}
			else if (textComponents[i].name == "Text_LevelName")
			{
				levelNameText = textComponents[i];
			}
			else if (textComponents[i].name == "Text_CoinsBest")
			{
				coinsBestText = textComponents[i];
			}
			else if (textComponents[i].name == "Text_CoinsRequired")
			{
				coinsRequiredText = textComponents[i];
			}
		}
	
		Image[] imageComponents = GetComponentsInChildren<Image>();
		for (int i = 0; i < imageComponents.Length; i++)
		{
			if (imageComponents[i].name == "Image_CrystalA")
			{
				imageCrystalA = imageComponents[i];
			}
			else if (imageComponents[i].name == "Image_CrystalB")
			{
				imageCrystalB = imageComponents[i];
			}
			else if (imageComponents[i].name == "Image_CrystalC")
			{
				imageCrystalC = imageComponents[i];
			}
		}
	
		// These public canvas fields keep their Inspector values unless a child with a matching
		// name replaces them.
		Canvas[] canvasComponents = GetComponentsInChildren<Canvas>();
		for (int i = 0; i < canvasComponents.Length; i++)
		{
			if (canvasComponents[i].name == "Canvas_Locked")
			{
				canvasLocked = canvasComponents[i];
			}
			else if (canvasComponents[i].name == "Canvas_Unlocked")
			{
				canvasUnlocked = canvasComponents[i];
			}
		}
	
		if (loadWorld)
		{
			// ATTN: set label text:
			if (levelNameText)
			{
				levelNameText.text = GameManager.instance.GetWorldInformation(world - 1).name;
			}
	
			if (levelNumberText)
			{
				levelNumberText.text = "World " + world;
			}
	
			if (coinsBestText)
			{
				// The one-based world becomes a zero-based index, so world 1 reads entry 0;
				// PadLeft(3) right-aligns the count, so 7 becomes "  7".
				coinsBestText.text = GameManager.instance.GetWorldInformation(world - 1).coins.ToString().PadLeft(3);		// ATTN: one-off indexing!
			}
	
			if (coinsRequiredText)
			{
				coinsRequiredText.text = GameManager.instance.GetWorldInformation(world - 1).coinsRequired.ToString().PadLeft(3);	// ATTN: one-off indexing!
			}
		}
		else
		{
			// ATTN: set label text:
			if (levelNameText)
			{
				levelNameText.text = GameManager.instance.GetLevelInformation(world - 1, level - 1).name;
			}
	
			if (levelNumberText)
			{
				levelNumberText.text = "Level " + level;
			}
	
			if (coinsBestText)
			{
				coinsBestText.text = GameManager.instance.GetLevelInformation(world - 1, level - 1).coins.ToString().PadLeft(3);	// ATTN: one-off indexing!
			}
	
			if (coinsRequiredText)
			{
				coinsRequiredText.text = GameManager.instance.GetLevelInformation(world - 1, level - 1).coinsRequired.ToString().PadLeft(3);	// ATTN: one-off indexing!
			}
	
			// ATTN: show crystals where necessary, and hide where not:
			Color crystalColor;
			if (imageCrystalA)
			{
				// A collected crystal turns fully opaque red, green or blue; an uncollected one
				// gets a pale tint at alpha 0.33.
				if (GameManager.instance.GetLevelInformation(world - 1, level - 1).aCrystals[0])
				{
					crystalColor = new Color(1f, 0.0f, 0.0f, 1.0f);
				}
				else
				{
					crystalColor = new Color(1f, 0.66f, 0.66f, 0.33f);
				}
				imageCrystalA.color = crystalColor;
			}
			if (imageCrystalB)
			{
				if (GameManager.instance.GetLevelInformation(world - 1, level - 1).aCrystals[1])
				{
					crystalColor = new Color(0.0f, 1f, 0.0f, 1.0f);
				}
				else
				{
					crystalColor = new Color(0.66f, 1f, 0.66f, 0.33f);
				}
				imageCrystalB.color = crystalColor;
			}
			if (imageCrystalC)
			{
				if (GameManager.instance.GetLevelInformation(world - 1, level - 1).aCrystals[2])
				{
					crystalColor = new Color(0.0f, 0.0f, 1f, 1.0f);
				}
				else
				{
					crystalColor = new Color(0.66f, 0.66f, 1f, 0.33f);
				}
				imageCrystalC.color = crystalColor;
			}
		}
	
		// ATTN: Do locked/unlocked levels, if necessary:
		if (loadWorld)
		{
			// An entry whose unlockedFresh flag is set starts locked even though it is unlocked,
			// so that a later UnlockLevel(true) can show the unlock happening.
			if (GameManager.instance.GetWorldInformation(world - 1).unlocked && !GameManager.instance.GetWorldInformation(world - 1).unlockedFresh)
			{
				UnlockLevel(false);
			}
			else
			{
				LockLevel();
			}
		}
		else
		{
			if (GameManager.instance.GetLevelInformation(world - 1, level - 1).unlocked && !GameManager.instance.GetLevelInformation(world - 1, level - 1).unlockedFresh)
			{
				UnlockLevel(false);
			}
			else
			{
				LockLevel();
			}
		}
	}
	/// <summary>
	/// With destroyVisibly true, the Destroyable's own DestroyBlock routine runs; otherwise its
	/// whole GameObject is removed at once with Destroy.
	/// </summary>
	public void UnlockLevel(bool destroyVisibly)
	{
		// ATTN: disable destroyables
		Destroyable destroyableComponent = GetComponentInChildren<Destroyable>();
		if (destroyableComponent)
		{
			if (destroyVisibly)
			{
				if (destroyableComponent)
				{
					destroyableComponent.DestroyBlock(false, true);
				}
			}
			else
			{
				Destroy(destroyableComponent.gameObject);
			}
		}
	
		// ATTN: enable click area.
		BoxCollider boxCollider = GetComponentInChildren<BoxCollider>();
		if (boxCollider)
		{
			boxCollider.enabled = true;
		}
	
		// ATTN: disable lock text
		if (canvasLocked)
		{
			canvasLocked.gameObject.SetActive(false);
		}
	
		// ATTN: enable info text
		if (canvasUnlocked)
		{
			canvasUnlocked.gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// Disables the click area and swaps the canvases back, but it does not restore a Destroyable
	/// that UnlockLevel already removed.
	/// </summary>
	public void LockLevel()
	{
		// ATTN: disable click area.
		BoxCollider boxCollider = GetComponentInChildren<BoxCollider>();
		if (boxCollider)
		{
			boxCollider.enabled = false;
		}
	
		// ATTN: enable lock text
		if (canvasLocked)
		{
			canvasLocked.gameObject.SetActive(true);
		}
	
		// ATTN: disable info text
		if (canvasUnlocked)
		{
			canvasUnlocked.gameObject.SetActive(false);
		}
	}
}
