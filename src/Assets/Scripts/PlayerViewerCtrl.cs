/*
 * Shows a preview of the player's outfit, weapon and pet as child objects of a persistent
 * singleton. SetThis creates the outfit from a prefab named "{name}_View" in liCloth. It then
 * applies the equipped weapon and pet, because both attach to or sit beside that outfit.
 * SetThisWeapon and SetThisPet skip work when the name matches the one last shown.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PlayerViewerCtrl : MonoBehaviour
{
	public static PlayerViewerCtrl Instance = null;

	public List<GameObject> liCloth = new List<GameObject>();

	GameObject prevCloth = null;
	GameObject prevPet = null;

	string strPrev = string.Empty;
	string strPrevWeapon = string.Empty;
	string strPrevPet = string.Empty;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void SetThis(string _name)
	{
		if(strPrev.Equals(_name))
		{
			return;
		}

		// Any child counts as an existing outfit here; the outfit is the first child created.
		if(transform.childCount>0)
		{
			Destroy(prevCloth);
			strPrev = string.Empty;
		}

		List<GameObject> cos = liCloth.Where(c=>c.name.Equals(string.Format("{0}_View",_name)) == true).ToList();

		if(cos!=null && cos.Count>0)
		{
			GameObject go = Instantiate(cos[0], transform);
			strPrev = _name;
			prevCloth = go;

			ItemData weapon = AppData.GetItemData((int)AppData.nWeapon);
			ItemData pet = AppData.GetItemData((int)AppData.nPet);

			// Clearing the cached names forces the weapon and pet to be applied again to the new
			// outfit.
			strPrevWeapon = string.Empty;
			strPrevPet = string.Empty;

			if (weapon != null)
			{
				SetThisWeapon(weapon.strName);
			}

			if (pet != null)
			{
				SetThisPet(pet.strName);
			}
		}
	}

	public void SetThisWeapon(string _name)
	{
		if(strPrevWeapon.Equals(_name))
		{
			return;
		}

		GameObject go = ItemStates.Instance.GetWeaponFromDictionary(_name);
		
		if(go != null)
		{
			// Needs an outfit already shown with a "Hand/Weapon" child path, so call SetThis
			// before this method.
			GameObject hand = prevCloth.transform.Find("Hand").Find("Weapon").gameObject;
			hand.GetComponent<SpriteRenderer>().sprite = go.GetComponent<SpriteRenderer>().sprite;
			strPrevWeapon = _name;
		}
	}

	public void DelThisPet()
	{
		if(prevPet && transform.childCount>1)
		{
			Destroy(prevPet);
			strPrevPet = string.Empty;
		}
	}

	public void SetThisPet(string _name)
	{
		if (strPrevPet.Equals(_name))
		{
			return;
		}

		// More than one child means a pet exists alongside the outfit, so it is replaced.
		if(transform.childCount>1)
		{
			Destroy(prevPet);
			strPrevPet = string.Empty;
		}

		GameObject go = ItemStates.Instance.GetPetFromDictionary(_name);

		if(go!=null)
		{
			GameObject viewpet = Instantiate(go, gameObject.transform);
			viewpet.layer = LayerMask.NameToLayer("Viewer");

			// Only the pet and its direct children move to the "Viewer" layer; deeper descendants
			// keep their layer.
			for (int i = 0; i < viewpet.transform.childCount; i++)
			{
				GameObject viewpetchild = viewpet.transform.GetChild(i).gameObject;

				viewpetchild.layer = viewpet.layer;
			}

			viewpet.transform.localPosition = new Vector3(0.65f, -1, 0);
			strPrevPet = _name;
			prevPet = viewpet;
		}
	}
}
