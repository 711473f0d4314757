/*
 * Shows a ship's flag texture on its skinned mesh, using the flag id from the parent
 * CharacterShip's stats and redrawing whenever those stats change. A missing ship, missing stats,
 * the id "Default" or an id not found in the database all fall back to the Default texture.
 */
using UnityEngine;
using WelbeVel;

public class Flag : MonoBehaviour {

	public Texture					Default;

	protected CharacterShip			_characterShip;
	protected SkinnedMeshRenderer	rend;
	protected Material				mat;

	protected void Awake()
	{
		rend = GetComponent<SkinnedMeshRenderer>();
		// Reading rend.material gives this renderer its own material instance, so texture changes
		// affect only this flag.
		mat = rend.material;
	}

	protected void OnEnable()
	{
		if (_characterShip == null)
		{
			_characterShip = GetComponentInParent<CharacterShip>();
		}

		if (_characterShip != null)
		{
			// The subscription lasts only while enabled and is removed in OnDisable, so a disabled
			// flag gets no updates.
			_characterShip.OnShipStatsChanged += SetFlag;
		}

		SetFlag();
	}

	protected void OnDisable()
	{
		if (_characterShip != null)
		{
			_characterShip.OnShipStatsChanged -= SetFlag;
		}
	}

	public void SetFlag()
	{
		if (_characterShip != null && _characterShip.ShipStats != null)
		{
			SetFlag(_characterShip.ShipStats.FlagId);
		}
		else
		{
			mat.mainTexture = Default;
		}
	}

	public void SetFlag(string id)
	{
		if (id == "Default")
		{
			mat.mainTexture = Default;
		}
		else
		{
			Database.Flag flag = Singleton<Database>.Instance.GetFlag(id);
			mat.mainTexture = (flag == null) ? Default : flag.Texture;
		}
	}
}
