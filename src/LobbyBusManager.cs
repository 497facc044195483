/*
 * Drives the lobby's bus customization screen. On enable it applies the saved livery, wheel,
 * bumper and strobe choices to shared materials and mesh filters, then spawns a button for each
 * option into its list. A click previews that option and stores its index in activeItemID. The
 * matching Buy method then spends money, saves an unlock flag under a key built from that index,
 * and re-runs the Choose method so the option becomes the saved selection. Locked options are
 * previewed but not saved, and a buy overlay appears instead. The static list properties report
 * per-item unlock states through the instance set in Awake.
 */
using System.Collections.Generic;
using VeltaRo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LobbyBusManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and read by every static property, so those properties only work after some
	/// instance's Awake has run; with several instances, the last one to wake is used.
	/// </summary>
	private static LobbyBusManager _Instance;

	#region LIVERIGHT
	//===LIVERY
	public AccesoryButton liveryBtnPrefab;
	public AccesoryButton velgBtnPrefab;
	public AccesoryButton klaksonBtnPrefab;
	public AccesoryButton teloletBtnPrefab;
	public AccesoryButton bumperPrefab;
	public AccesoryButton stroboBtnPrefab;
	public Transform liveryList;
	public Transform velgList;
	public Transform klaksonList;
	public Transform teloletList;
	public Transform fBumperList;
	public Transform rBumperList;
	public Transform stroboList;
	public RectTransform liveryOutline;
	public RectTransform velgOutline;
	public RectTransform klaksonOutline;
	public RectTransform teloletOutline;
	public RectTransform fBumpOutline;
	public RectTransform rBumpOutline;
	public RectTransform stroboOutline;
	

	//Strobo
	public GameObject stroboObject;
	
	public GameObject sddLockedGO;
	public GameObject sddBuyGO;
	public GameObject liveryBuyGO;
	public GameObject velgBuyGo;
	public GameObject fBumperBuyGO;
	public GameObject rBumperBuyGO;
	public GameObject klaksonBuyGO;
	public GameObject teloletBuyGO, teloletSetGO;
	public GameObject stroboBuyGO;

	public GameObject teloletIndex1, teloletIndex2;

	public GameObject bodySHD;

	public Material liveryMat;
	public Material velgMat;
	public Texture[] livery;
	public Vector2[] velgOffset;
	public Sprite[] velgSprite;
	public Mesh[] bumperFront, bumperRear;
	public MeshFilter frontBumper, rearBumper;
	public int klaksonsCount;
	public int teloletsCount;
	public int stroboCount;



	public OutlineElement shdButton;
	public OutlineElement sddButton;

	/// <summary>
	/// Filled in spawn order by the Populate methods. For livery, velg, klakson and telolet, list
	/// position equals item index. For bumpers and strobo, the "None" button (index -1) comes
	/// first, so item i sits at position i+1.
	/// </summary>
	public List<AccesoryButton> liveryBtns = new List<AccesoryButton>();
	public List<AccesoryButton> velgBtns= new List<AccesoryButton>();
	public List<AccesoryButton> klaksonBtns= new List<AccesoryButton>();
	public List<AccesoryButton> teloletBtns= new List<AccesoryButton>();
	public List<AccesoryButton> fBumpBtns= new List<AccesoryButton>();
	public List<AccesoryButton> rBumpBtns= new List<AccesoryButton>();
	public List<AccesoryButton> stroboBtns = new List<AccesoryButton>();
	/// <summary>
	/// One field shared by every category, so each Buy method acts on the index of the most recent
	/// click in any list.
	/// </summary>
	private int activeItemID;
	#endregion

	public TextMeshProUGUI unlockedBus, unlockedTelolet;

	public GameObject shdInfo, shdBInfo, sddInfo;
	public GameObject shdTicket, sddTicket;
	public GameObject buttonSHDUpgrade;

	/// <summary>
	/// Livery 0 is listed as unlocked without a lookup; the rest are queried. With three textures
	/// and only livery 2 bought, this yields [1, 0, 1].
	/// </summary>
	public static List<int> Liveries
	{
		get
		{
			List<int> list = new List<int> {1}; //0
			for (int i = 1; i < _Instance.livery.Length; i++)
			{
				list.Add(EasySaveManager.IsLiveryUnlocked(i)? 1 : 0); //1

			}

			return list;
		}
	}

	/// <summary>
	/// Has no free slot: every index from 0 to stroboCount-1 is queried.
	/// </summary>
	public static List<int> Strobo
	{
		get
		{
			List<int> list = new List<int>(); 
			for (int i = 0; i < _Instance.stroboCount; i++)
			{
				list.Add(EasySaveManager.IsStroboUnlocked(i) ? 1 : 0); //1

			}

			return list;
		}
	}

	public static List<int> Klakson
	{
		get
		{
			List<int> list = new List<int> { 1 }; //0
			for (int i = 1; i < _Instance.klaksonsCount; i++)
			{
				list.Add(EasySaveManager.IsKlaksonUnlocked(i) ? 1 : 0); //1

			}

			return list;
		}
	}	

	/// <summary>
	/// The first two telolets are listed as unlocked. With teloletsCount 4 and none bought, this
	/// gives [1, 1, 0, 0]. If teloletsCount is below 2, the list still holds two entries.
	/// </summary>
	public static List<int> Telolet
	{
		get
		{
			List<int> list = new List<int> { 1, 1 }; //0 & 1
			for (int i = 2; i < _Instance.teloletsCount; i++)
			{
				list.Add(EasySaveManager.IsTeloletUnlocked(i) ? 1 : 0); //2

			}

			return list;
		}
	}

	public static List<int> Velgs
	{
		get
		{
			List<int> list = new List<int> { 1 }; //0
			for (int i = 1; i < _Instance.velgOffset.Length; i++)
			{
				list.Add(EasySaveManager.IsVelgUnlocked(i) ? 1 : 0); //1

			}

			return list;
		}
	}

	/// <summary>
	/// Starts at index 0, so the "None" choice (-1) used by the bumper buttons has no entry here.
	/// </summary>
	public static List<int> FrontBumpers
	{
		get
		{
			List<int> list = new List<int>();
			for (int i = 0; i < _Instance.bumperFront.Length; i++)
			{
				list.Add(EasySaveManager.IsFBumperUnlocked(i) ? 1 : 0); //1

			}

			return list;
		}
	}

	public static List<int> RearBumpers
	{
		get
		{
			List<int> list = new List<int>();
			for (int i = 0; i < _Instance.bumperRear.Length; i++)
			{
				list.Add(EasySaveManager.IsRBumperUnlocked(i) ? 1 : 0); //1

			}

			return list;
		}
	}



	private void Awake()
	{
		_Instance = this;
	}

	/// <summary>
	/// Applies the saved visuals before the lists are built. ChooseLivery writes the saved livery
	/// back when it is unlocked, and ResetAccesories restores wheel, strobe and bumpers and hides
	/// their buy overlays.
	/// </summary>
	private void OnEnable()
	{
		//Adding Livery
		ChooseLivery(EasySaveManager.Livery);
		ResetAccesories();

		//Add SDD
		if (EasySaveManager.IsSDD && EasySaveManager.SDD_Unlocked)
		{
			SetSDD(true);
		}
		else
		{
			SetSDD(false);
		}


		PopulateLivery();
		PopulateVelg();
		PopulateKlakson();
		PopulateTelolet();
		PopulateFrontBumper();
		PopulateRearBumper();
		PopulateStrobo();
	}

	public void PopulateLivery()
	{
		int id = EasySaveManager.Livery;
		for (int i = 0; i < livery.Length; i++)
		{
			// A per-iteration copy is captured by the click closure; capturing i directly would
			// give every button the loop's final value.
			int index = i;
			var item = liveryBtnPrefab.Spawn();
			item.transform.SetParent(liveryList, false);
			item.transform.localScale = new Vector3(1,1,1);
			// Two-digit, one-based label: i = 0 shows "Livery\n01" and i = 11 shows "Livery\n12".
			item.label.text = $"Livery\n{i + 1:00}";
			item.outlineElement.outline = liveryOutline;
			item.outlineElement.group = eGroupOutline.LIVERY;
			item.outlineElement.id = index;
			liveryBtns.Add(item);
			//Lock
			if (index == 0 || EasySaveManager.IsLiveryUnlocked(index)) 
				item.lockGO.SetActive(false);

			// Only the button matching the saved livery starts outlined.
			if (index == id)
			{
				item.outlineElement.SetActive();
			}

			item.btn.onClick.AddListener(() =>
			{
				ChooseLivery(index);
				activeItemID = index;
			});
		}
	}

	public void PopulateVelg()
	{
		int id = EasySaveManager.Velg;
		for (int i = 0; i < velgOffset.Length; i++)
		{
			int index = i;
			var item = velgBtnPrefab.Spawn();
			item.transform.SetParent(velgList, false);
			item.transform.localScale = new Vector3(1, 1, 1);
			// velgSprite needs at least as many entries as velgOffset, since it is indexed by the
			// same loop.
			item.img.sprite = velgSprite[i];
			item.outlineElement.outline = velgOutline;
			item.outlineElement.group = eGroupOutline.VELG;
			item.outlineElement.id = index;
			velgBtns.Add(item);
			//Lock
			if (index == 0 || EasySaveManager.IsVelgUnlocked(index))
				item.lockGO.SetActive(false);

			if (index == id)
			{
				item.outlineElement.SetActive();
			}

			item.btn.onClick.AddListener(() =>
			{
				ChooseVelg(index);
				activeItemID = index;
			});
		}
	}


	public void ResetLivery()
	{
		// Re-applies the saved livery, replacing any texture left by previewing a locked one.
		liveryMat.mainTexture = livery[EasySaveManager.Livery];
	}

	public void UpdateUnlockedBusLabel()
	{
		// Starts at 1 for the free livery 0. With five liveries and two bought, the label reads
		// "3/5".
		int ct = 1;
		for (int i = 1; i < livery.Length; i++)
		{
			if(EasySaveManager.IsLiveryUnlocked(i)) ct++;
		}

		unlockedBus.text = $"{ct}/{livery.Length}";
	}

	public void UpdateUnlockedTeloletLabel()
	{
		// Starts at 2 for the free items 0 and 1.
		int ct = 2;
		for (int i = 2; i < teloletsCount; i++)
		{
			if (EasySaveManager.IsTeloletUnlocked(i)) ct++;
		}

		unlockedTelolet.text = $"{ct}/{teloletsCount}";
	}

	public void ChooseLivery(int id)
	{
		// The texture is applied before the unlock check so locked liveries can be previewed. Only
		// unlocked ones are saved under "buslivery".
		liveryMat.mainTexture = livery[id];
		if (id == 0 || EasySaveManager.IsLiveryUnlocked(id))
		{
			ES2.Save(id, "buslivery");
			liveryBuyGO.SetActive(false);
		}
		else
		{
			liveryBuyGO.SetActive(true);
		}
	}

	public void BuyLivery()
	{
		// Nothing changes unless UseMoney returns true. On failure, the buy overlay stays open.
		if (MoneyManager.UseMoney(LobbyManager.liveryPrice))
		{
			liveryBtns[activeItemID].lockGO.SetActive(false);
			// The key follows the item index, so activeItemID 4 writes "livery-4". ChooseLivery
			// then runs again and saves the livery as current if IsLiveryUnlocked now reports it.
			ES2.Save(true, $"livery-{activeItemID}");
			ChooseLivery(activeItemID);

			//Achievement
			GooglePlayGameServices.IncrementAchievement("ACHIEVEMENT_LIVERY_1_ID", 1);
			GooglePlayGameServices.IncrementAchievement("ACHIEVEMENT_LIVERY_2_ID", 1);
		}
	}

	public void ResetAccesories()
	{
		// The saved velg index picks the texture offset. A negative strobo or bumper value means
		// none, and non-negative bumper values must be within the mesh arrays.
		velgMat.mainTextureOffset = velgOffset[EasySaveManager.Velg];
		if (EasySaveManager.USED_STROBO >= 0)
		{
			stroboObject.SetActive(true);
		}
		else
		{
			stroboObject.SetActive(false);
		}

		stroboBuyGO.SetActive(false);

		if (EasySaveManager.FRONT_BUMPER >= 0)
		{
			frontBumper.mesh = bumperFront[EasySaveManager.FRONT_BUMPER];
			frontBumper.gameObject.SetActive(true);
		}
		else
		{
			frontBumper.gameObject.SetActive(false);
		}

		fBumperBuyGO.SetActive(false);

		if (EasySaveManager.REAR_BUMPER >= 0)
		{
			rearBumper.mesh = bumperRear[EasySaveManager.REAR_BUMPER];
			rearBumper.gameObject.SetActive(true);
		}
		else
		{
			rearBumper.gameObject.SetActive(false);
		}

		rBumperBuyGO.SetActive(false);
	}
	public void ChooseVelg(int id)
	{
		velgMat.mainTextureOffset = velgOffset[id];
		if (id == 0 || EasySaveManager.IsVelgUnlocked(id))
		{
			ES2.Save(id, "velg");
			velgBuyGo.SetActive(false);
		}
		else
		{
			velgBuyGo.SetActive(true);
		}
	}

	public void BuyVelg()
	{
		if (MoneyManager.UseMoney(LobbyManager.velgPrice))
		{
			velgBtns[activeItemID].lockGO.SetActive(false);
			ES2.Save(true, $"velg-{activeItemID}");
			ChooseVelg(activeItemID);
			
			//Achievement
			GooglePlayGameServices.IncrementAchievement("ACHIEVEMENT_VELG_1_ID", 1);
			GooglePlayGameServices.IncrementAchievement("ACHIEVEMENT_VELG_2_ID", 1);
		}
	}

	private void PopulateKlakson()
	{
		int id = EasySaveManager.Klakson;
		for (int i = 0; i < klaksonsCount; i++)
		{
			int index = i;
			var item = klaksonBtnPrefab.Spawn();
			item.transform.SetParent(klaksonList, false);
			// Labels are one-based: index 0 shows "1".
			item.label.text = (i+1).ToString("N0");
			item.transform.localScale = new Vector3(1, 1, 1);
			item.outlineElement.outline = klaksonOutline;
			item.outlineElement.group = eGroupOutline.KLAKSON;
			item.outlineElement.id = index;
			klaksonBtns.Add(item);
			//Lock
			if (index == 0 || EasySaveManager.IsKlaksonUnlocked(index))
				item.lockGO.SetActive(false);

			if (index == id)
			{
				item.outlineElement.SetActive();
			}

			item.btn.onClick.AddListener(() =>
			{
				ChooseKlakson(index);
				activeItemID = index;
			});
		}
	}

	private void ChooseKlakson(int id)
	{
		// Both sound categories are stopped so a preview never overlaps a playing horn. Clip names
		// are one-based, so id 2 plays "Klakson-3".
		AudioController.StopCategory("Klakson");
		AudioController.StopCategory("Telolet");
		AudioController.Play("Klakson-" + (id + 1));
		if (id == 0 || EasySaveManager.IsKlaksonUnlocked(id))
		{
			ES2.Save(id, "klakson");
			klaksonBuyGO.SetActive(false);
		}
		else
		{
			// The buy overlay is moved onto the clicked locked button before being shown.
			klaksonBuyGO.transform.position = klaksonBtns[id].transform.position;
			klaksonBuyGO.SetActive(true);
		}
	}

	public void BuyKlakson()
	{
		if (MoneyManager.UseMoney(LobbyManager.klaksonPrice))
		{
			klaksonBtns[activeItemID].lockGO.SetActive(false);
			ES2.Save(true, $"klakson-{activeItemID}");
			ChooseKlakson(activeItemID);
		}
	}

	private void PopulateTelolet()
	{
		// TeloletA and TeloletB are two assigned slots. Their marker objects are re-parented under
		// the matching buttons. Because of the else-if, if both slots hold the same index, only
		// the first marker is placed.
		int telA = EasySaveManager.TeloletA;
		int telB = EasySaveManager.TeloletB;
		
		for (int i = 0; i < teloletsCount; i++)
		{
			int index = i;
			var item = teloletBtnPrefab.Spawn();
			item.transform.SetParent(teloletList, false);
			item.label.text = (i + 1).ToString("N0");
			item.transform.localScale = new Vector3(1, 1, 1);
			item.outlineElement.outline = teloletOutline;
			item.outlineElement.group = eGroupOutline.TELOLET;
			item.outlineElement.id = index;
			teloletBtns.Add(item);
			//Lock
			if (index == 0 || index == 1 || EasySaveManager.IsTeloletUnlocked(index))
				item.lockGO.SetActive(false);
			if (index == telA)
			{
				Debug.Log("Telolet 1: " + index);
				teloletIndex1.transform.position = item.transform.position;
				teloletIndex1.transform.SetParent(item.transform, true);
			}
			else if (index == telB)
			{
				Debug.Log("Telolet 1: " + index);
				teloletIndex2.transform.position = item.transform.position;
				teloletIndex2.transform.SetParent(item.transform, true);
			}

			item.btn.onClick.AddListener(() =>
			{
				ChooseTelolet(index);
				activeItemID = index;
			});
		}

		// The shared outline is hidden for this list; the two slot markers show the selection
		// instead.
		teloletOutline.gameObject.SetActive(false);
	}

	private void ChooseTelolet(int id)
	{
		AudioController.StopCategory("Telolet");
		AudioController.StopCategory("Klakson");
		AudioController.Play("Telolet-" + (id + 1));
		if (id == 0 || id == 1 || EasySaveManager.IsTeloletUnlocked(id))
		{

			// An already assigned telolet gets no set overlay. An unlocked but unassigned one gets
			// the set overlay at its button so it can be put in a slot.
			if (id == EasySaveManager.TeloletA || id == EasySaveManager.TeloletB)
			{
				teloletSetGO.SetActive(false);
			}
			else
			{
				teloletSetGO.transform.position = teloletBtns[id].transform.position;
				teloletSetGO.SetActive(true);
			}
			teloletBuyGO.SetActive(false);
		}
		else
		{
			teloletBuyGO.transform.position = teloletBtns[id].transform.position;
			teloletSetGO.SetActive(false);
			teloletBuyGO.SetActive(true);
		}
	}

	/// <summary>
	/// An id of 1 assigns slot A; any other value assigns slot B. The marker is moved out of its
	/// old button into the overlay's parent and placed over the last clicked button.
	/// </summary>
	public void SetTelolet(int id)
	{
		if (id == 1)
		{
			teloletIndex1.transform.SetParent(teloletBuyGO.transform.parent);
			teloletIndex1.transform.position = teloletBtns[activeItemID].transform.position;
			EasySaveManager.TeloletA = activeItemID;
		}
		else
		{
			teloletIndex2.transform.SetParent(teloletBuyGO.transform.parent);
			teloletIndex2.transform.position = teloletBtns[activeItemID].transform.position;
			EasySaveManager.TeloletB = activeItemID;
		}

		teloletSetGO.SetActive(false);
	}

	public void BuyTelolet()
	{
		if (MoneyManager.UseMoney(LobbyManager.klaksonPrice))
		{
			teloletBtns[activeItemID].lockGO.SetActive(false);
			ES2.Save(true, $"telolet-{activeItemID}");
			ChooseTelolet(activeItemID);

			//Achievement
			GooglePlayGameServices.IncrementAchievement("ACHIEVEMENT_TELOLET_ID", 1);
		}
	}

	/// <summary>
	/// Stores the choice first. For SDD, it shows SDD info and lets ChooseSDD show the buy overlay
	/// when SDD is still locked. For SHD, the upgrade button appears only while SHD_Upgraded is
	/// false, and the upgraded info panel replaces the plain one afterwards.
	/// </summary>
	public void SetSDD(bool b)
	{
		EasySaveManager.IsSDD = b;
		if (b)
		{ 
			sddButton.SetActive();
			sddInfo.SetActive(true);
			sddTicket.SetActive(true);
			shdInfo.SetActive(false);
			shdBInfo.SetActive(false);
			shdTicket.SetActive(false);
			ChooseSDD();
			buttonSHDUpgrade.SetActive(false);
		}
		else
		{
			shdButton.SetActive();
			sddBuyGO.SetActive(false);
			sddInfo.SetActive(false);
			sddTicket.SetActive(false);

			if (!EasySaveManager.SHD_Upgraded)
			{
				shdInfo.SetActive(true);
				shdBInfo.SetActive(false);
				buttonSHDUpgrade.SetActive(true);
			}
			else
			{
				shdInfo.SetActive(false);
				shdBInfo.SetActive(true);
				buttonSHDUpgrade.SetActive(false);
			}

			shdTicket.SetActive(true);
		}

		// The SHD body object is visible exactly when SDD is not chosen.
		bodySHD.SetActive(!b);
	}

	public void PopulateFrontBumper()
	{
		int id = EasySaveManager.FRONT_BUMPER;
		// Starting at -1 adds a "None" button first, so bumperFront.Length + 1 buttons are
		// spawned.
		for (int i = -1; i < bumperFront.Length; i++)
		{
			int index = i;
			var item = bumperPrefab.Spawn();

			item.transform.SetParent(fBumperList, false);
			item.transform.localScale = new Vector3(1, 1, 1);
			if (i < 0)
			{
				item.label.text = "None";
				item.meshFilter.gameObject.SetActive(false);
			}
			else
			{
				item.meshFilter.mesh = bumperFront[i];
				item.label.gameObject.SetActive(false);
			}

			item.outlineElement.outline = fBumpOutline;
			item.outlineElement.group = eGroupOutline.FBUMPER;
			item.outlineElement.id = index;
			fBumpBtns.Add(item);
			//Lock
			if (index < 0 || EasySaveManager.IsFBumperUnlocked(index))
				item.lockGO.SetActive(false);

			if (index == id)
			{
				item.outlineElement.SetActive();
			}

			item.btn.onClick.AddListener(() =>
			{
				ChooseFBumper(index);
				activeItemID = index;
			});
		}
	}

	public void ChooseFBumper(int id)
	{
		// A negative id hides the bumper object instead of indexing the mesh array.
		if (id >= 0)
		{
			frontBumper.mesh = bumperFront[id];
			frontBumper.gameObject.SetActive(true);
		}
		else
		{
			frontBumper.gameObject.SetActive(false);
		}

		if (id < 0 || EasySaveManager.IsFBumperUnlocked(id))
		{
			// -1 is saved too, so choosing "None" persists.
			ES2.Save(id, "fBumper");
			fBumperBuyGO.SetActive(false);
		}
		else
		{
			fBumperBuyGO.SetActive(true);
		}
	}

	public void BuyFBumper()
	{
		if (MoneyManager.UseMoney(LobbyManager.bumperPrice))
		{
			// The +1 skips the "None" button at the list's front. For activeItemID 2, this unlocks
			// fBumpBtns[3] and writes "fBumper-2".
			fBumpBtns[activeItemID+1].lockGO.SetActive(false);
			ES2.Save(true, $"fBumper-{activeItemID}");
			ChooseFBumper(activeItemID);

			//Achievement
			GooglePlayGameServices.IncrementAchievement("ACHIEVEMENT_VELG_1_ID", 1);
			GooglePlayGameServices.IncrementAchievement("ACHIEVEMENT_VELG_2_ID", 1);
		}
	}

	public void PopulateRearBumper()
	{
		int id = EasySaveManager.REAR_BUMPER;
		for (int i = -1; i < bumperRear.Length; i++)
		{
			int index = i;
			var item = bumperPrefab.Spawn();
			item.transform.SetParent(rBumperList, false);
			item.transform.localScale = new Vector3(1, 1, 1);
			if (i == -1)
			{
				item.label.text = "None";
				item.meshFilter.gameObject.SetActive(false);
			}
			else
			{
				item.meshFilter.mesh = bumperRear[i];
				item.label.gameObject.SetActive(false);
			}


			item.outlineElement.outline = rBumpOutline;
			item.outlineElement.group = eGroupOutline.RBUMPER;
			item.outlineElement.id = index;
			rBumpBtns.Add(item);
			//Lock
			if (index < 0 || EasySaveManager.IsRBumperUnlocked(index))
				item.lockGO.SetActive(false);

			if (index == id)
			{
				item.outlineElement.SetActive();
			}

			item.btn.onClick.AddListener(() =>
			{
				ChooseRBumper(index);
				activeItemID = index;
			});
		}
	}

	public void ChooseRBumper(int id)
	{
		if (id >= 0)
		{
			rearBumper.mesh = bumperRear[id];
			rearBumper.gameObject.SetActive(true);
		}
		else
		{
			rearBumper.gameObject.SetActive(false);
		}

		if (id < 0 || EasySaveManager.IsRBumperUnlocked(id))
		{
			ES2.Save(id, "rBumper");
			rBumperBuyGO.SetActive(false);
		}
		else
		{
			rBumperBuyGO.SetActive(true);
		}
	}

	public void BuyRBumper()
	{
		if (MoneyManager.UseMoney(LobbyManager.bumperPrice))
		{
			// Same +1 offset as the front bumper: activeItemID 0 refers to rBumpBtns[1].
			rBumpBtns[activeItemID+1].lockGO.SetActive(false);
			ES2.Save(true, $"rBumper-{activeItemID}");
			ChooseRBumper(activeItemID);

			//Achievement
			GooglePlayGameServices.IncrementAchievement("ACHIEVEMENT_VELG_1_ID", 1);
			GooglePlayGameServices.IncrementAchievement("ACHIEVEMENT_VELG_2_ID", 1);
		}
	}


	/// <summary>
	/// CheckSDDLocked and ChooseSDD run whether or not the purchase succeeded, so the lock and buy
	/// overlays always reflect the current unlock state.
	/// </summary>
	public void BuySDD()
	{
		if (MoneyManager.UseMoney(LobbyManager.sddPrice))
		{
			ES2.Save(true, "sddunlocked");
		}

		CheckSDDLocked();
		ChooseSDD();
	}

	public void CheckSDDLocked()
	{
		if (EasySaveManager.SDD_Unlocked)
		{
			sddLockedGO.SetActive(false);
			// Once unlocked, the current body choice is re-applied to refresh the panels.
			SetSDD(EasySaveManager.IsSDD);
		}
		else
		{
			sddLockedGO.SetActive(true);
		}
	}

	/// <summary>
	/// Without the unlock, this falls back to the SHD body and button. The buy overlay is hidden in
	/// both cases.
	/// </summary>
	public void ResetSDD()
	{
		if (!EasySaveManager.SDD_Unlocked)
		{
			EasySaveManager.IsSDD = false;
			shdButton.SetActive();
			bodySHD.SetActive(true);
		}

		sddBuyGO.SetActive(false);
	}

	public void ChooseSDD()
	{
		if (EasySaveManager.SDD_Unlocked)
		{
			sddBuyGO.SetActive(false);
		}
		else
		{
			sddBuyGO.SetActive(true);
		}
	}

	public void UpgradeSHD()
	{
		// After a successful upgrade, SetSDD re-runs with the current choice so the upgraded SHD
		// info and hidden upgrade button take effect.
		if (MoneyManager.UseMoney(LobbyManager.upgradeSHD))
		{
			ES2.Save(true, "shdupgraded");
			SetSDD(EasySaveManager.IsSDD);
		}
	}

	private void PopulateStrobo()
	{
		int usedStrobo = EasySaveManager.USED_STROBO;
		// Loops from -1 to 0, producing two buttons, "None" and "Strobo-1", regardless of
		// stroboCount.
		for (int i = -1; i < 1; i++)
		{
			int index = i;
			var item = stroboBtnPrefab.Spawn();
			item.transform.SetParent(stroboList, false);
			item.transform.localScale = new Vector3(1, 1, 1);
			if (i == -1) item.label.text = "None";
			else  item.label.text = "Strobo-" + (i + 1);
			
			item.outlineElement.outline = stroboOutline;
			item.outlineElement.group = eGroupOutline.STROBO;
			item.outlineElement.id = index;
			stroboBtns.Add(item);
			//Lock
			if (index < 0 || EasySaveManager.IsStroboUnlocked(index))
				item.lockGO.SetActive(false);

			if (index == usedStrobo)
			{
				item.outlineElement.SetActive();
			}

			item.btn.onClick.AddListener(() =>
			{
				ChooseStrobo(index);
				activeItemID = index;
			});
		}
	}

	public void BuyStrobo()
	{
		if (MoneyManager.UseMoney(LobbyManager.stroboPrice))
		{
			// The +1 offset accounts for the "None" button; activeItemID 0 unlocks stroboBtns[1]
			// and writes "strobo-0".
			stroboBtns[activeItemID+1].lockGO.SetActive(false);
			ES2.Save(true, $"strobo-{activeItemID}");
			ChooseStrobo(activeItemID);
		}
	}

	public void ChooseStrobo(int id)
	{
		// Unlike the bumpers, a locked strobo is not previewed: the object shows only for an
		// unlocked, non-negative choice.
		if (id >= 0 && EasySaveManager.IsStroboUnlocked(id))
		{
			stroboObject.SetActive(true);
		}
		else
		{
			stroboObject.SetActive(false);
		}

		if (id < 0 || EasySaveManager.IsStroboUnlocked(id))
		{
			// The choice is stored through the USED_STROBO property rather than a direct ES2 save;
			// -1 records "None".
			EasySaveManager.USED_STROBO = id;
			stroboBuyGO.SetActive(false);
		}
		else
		{
			stroboBuyGO.SetActive(true);
		}
	}
}
