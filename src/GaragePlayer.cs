/*
 * Shows a ship whose parts can be highlighted. After SpawnShip caches the default body and track
 * materials and locks gun rotation, CreateNewSet swaps the materials of the guns, body or tracks
 * between those defaults and highlight materials built from selectedShader. The highlight
 * materials are created lazily, copy the default texture, and are reused afterwards. Update pulses
 * a "_blend" value on whichever highlight materials exist, with timer restarting the pulse on each
 * CreateNewSet. SpawnShip must run before any highlight getter, because the getters read the
 * cached defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

public class GaragePlayer : CharacterShip
{
    /// <summary>
    /// Every highlight material below is built from selectedShader; LockedShader only feeds
    /// LockedShaderMaterial.
    /// </summary>
    public Shader selectedShader;
    public Shader LockedShader;

    protected List<GameObject> _SelectedGuns = new List<GameObject>();
    protected List<GameObject> _DisabledGuns = new List<GameObject>();

    /// <summary>
    /// Static, so one gun highlight material is shared by all instances; its texture is refreshed
    /// from the current ship on every read.
    /// </summary>
    protected static Material _seletedGunMaterial;
    protected Material _seletedShipMaterial;
    protected Material _defaultShipMaterial;

    /// <summary>
    /// Built with one entry per cached default track material on first read; later reads only
    /// refresh textures and keep the first length.
    /// </summary>
    protected Material[] _seletedTracksMaterial;
    protected Material[] _defaultTrackMaterial;
    protected Material[] _LockedShaderMaterial;

    private bool fetchGunMaterial = true;

    protected ShipInfo shipInfo;
    /// <summary>
    /// Seconds since the last CreateNewSet call; it sets the phase of the pulse in Update.
    /// </summary>
    protected float timer;

    public override bool IsPlayerController { get { return true; } }

    public PlayerShipData PlayerShipData { get; protected set; }

    protected override void InitializeShip(ShipObject obj)
    {
        var data = obj.ShipData;
        base.InitializeShip(obj);
        // ShipData is read before base initialization and cast here; the error log fires when that
        // cast yields null.
        PlayerShipData = (PlayerShipData)data;
        if (PlayerShipData == null)
        {
            Debug.LogError("Player " + ShipID + " ship does not have PlayerShipData:");
        }
        SpawnFlag();
        // Applying the special gun also runs the override below that disables gun behavior trees.
        SetSpecialGun(ShipStats.SpecialGunId);
    }

    protected override void SpawnFlag()
    {
        base.SpawnFlag();
        if (flagSpawner != null)
        {
            // Keeps the spawned flag but turns off its physics when a spawner exists.
            flagSpawner.DisableFlagPhysics();
        }
    }

    /// <summary>
    /// Creates the shared material once, then copies _MainTex from the cached body material on
    /// every read, so it matches whichever ship is currently spawned.
    /// </summary>
    protected Material SeletedGunMaterial
    {
        get
        {
            if (_seletedGunMaterial == null)
            {
                _seletedGunMaterial = new Material(selectedShader);
            }
            _seletedGunMaterial.SetTexture("_MainTex", defaultShipMaterial.GetTexture("_MainTex"));
            return _seletedGunMaterial;
        }
    }

    /// <summary>
    /// Same as the gun material but held per instance, so each ship pulses its own body highlight.
    /// </summary>
    protected Material ShipSeletedMaterial
    {
        get
        {
            if (_seletedShipMaterial == null)
            {
                _seletedShipMaterial = new Material(selectedShader);
            }
            _seletedShipMaterial.SetTexture("_MainTex", defaultShipMaterial.GetTexture("_MainTex"));
            return _seletedShipMaterial;
        }
    }

    /// <summary>
    /// On first read, pairs each default track material with a new highlight material carrying its
    /// texture; later reads refresh the textures index by index.
    /// </summary>
    protected Material[] TracksSelectedMaterial
    {
        get
        {
            if (_seletedTracksMaterial == null)
            {
                _seletedTracksMaterial = new Material[_defaultTrackMaterial.Length];
                for (int i = 0; i < _seletedTracksMaterial.Length; i++)
                {
                    _seletedTracksMaterial[i] = new Material(selectedShader);
                    _seletedTracksMaterial[i].SetTexture("_MainTex", _defaultTrackMaterial[i].GetTexture("_MainTex"));
                }
            }
            else
            {
                for (int i = 0; i < _seletedTracksMaterial.Length; i++)
                {
                    _seletedTracksMaterial[i].SetTexture("_MainTex", _defaultTrackMaterial[i].GetTexture("_MainTex"));
                }
            }
            return _seletedTracksMaterial;
        }
    }

    /// <summary>
    /// A single-entry array with the body texture; unlike the other getters, its texture is set
    /// only when the material is created.
    /// </summary>
    protected Material[] LockedShaderMaterial
    {
        get
        {
            if (_LockedShaderMaterial == null)
            {
                _LockedShaderMaterial = new Material[1];
                for (int i = 0; i < _LockedShaderMaterial.Length; i++)
                {
                    _LockedShaderMaterial[i] = new Material(LockedShader);
                    _LockedShaderMaterial[i].SetTexture("_MainTex", defaultShipMaterial.GetTexture("_MainTex"));
                }
            }
            return _LockedShaderMaterial;
        }
    }

    protected Material defaultShipMaterial { get { return _defaultShipMaterial; } }

    /// <summary>
    /// Caches the defaults that CreateNewSet restores: the first track renderer's materials, and
    /// the ShipInfo mesh material, or null when no ShipInfo is found.
    /// </summary>
    public override void SpawnShip(string ID)
    {
        fetchGunMaterial = true;
        base.SpawnShip(ID);
        shipInfo = GetComponentInChildren<ShipInfo>();
        if (shipInfo != null)
        {
            if (shipInfo.Tracks.Length > 0)
            {
                _defaultTrackMaterial = shipInfo.Tracks[0].sharedMaterials;
            }
        }
        _defaultShipMaterial = shipInfo != null ? shipInfo.MeshRenderer.sharedMaterial : null;
        foreach (var fireable in Fireables)
        {
            foreach (var gun in fireable.Guns)
            {
                // Guns keep their spawned orientation while displayed.
                gun.LockRotation = true;
            }
        }
    }

    /// <summary>
    /// Maps level onto the slot's upgrade list as round(level / 5 * count - 1), clamped to the
    /// list. With three names, level 5 gives 2, level 2 gives round(0.2) = 0, and level 0 gives -1,
    /// which is clamped to 0.
    /// </summary>
    protected virtual GameObject GetGunForSlot(SlotType slot, bool controllable, int level)
    {
        GunSlot gunSlot = ShipObject.GunSlots.Find(x => x.SlotType == slot);
        int upgradeGunIndex = Mathf.RoundToInt(level / 5.0f * gunSlot.UpgradeGunNames.Count - 1);
        upgradeGunIndex = Mathf.Clamp(upgradeGunIndex, 0, gunSlot.UpgradeGunNames.Count - 1);
        return Singleton<Database>.Instance.GetGun(gunSlot.UpgradeGunNames[upgradeGunIndex]).Prefab;
    }

    protected override GameObject GetGunForSlot(SlotType slot, bool controllable)
    {
        // Controllable slots take the Weapon upgrade level; the others take WeaponRight.
        UpgradeSlotInfo upgradeInfo = ShipStats.Upgrades.Find(x => x.SlotType == (controllable ? UpgradeSlotType.Weapon : UpgradeSlotType.WeaponRight));
        return GetGunForSlot(slot, controllable, upgradeInfo.Level);
    }

    /// <summary>
    /// Replaces each gun in place with the prefab for the given level, copying the old gun's
    /// position and rotation under the same fireable; the list entry is overwritten, so the count
    /// is unchanged.
    /// </summary>
    protected void CreateNewGunSet(Fireable fireables, UpgradeSlotType slot, int level, bool selected)
    {
        for (int i = 0; i < fireables.Guns.Count; i++)
        {
            Gun oldGun = fireables.Guns[i];
            GameObject gun = GameObject.Instantiate(GetGunForSlot(fireables.SlotType, fireables.Controllable, level));
            Gun newGun = gun.GetComponent<Gun>();
            gun.transform.parent = fireables.transform;
            gun.transform.position = oldGun.transform.position;
            gun.transform.rotation = oldGun.transform.rotation;
            // delete the old one
            Destroy(oldGun.gameObject);
            // change reference
            fireables.Guns[i] = newGun;
            // Replacement guns are locked just as SpawnShip locks the originals.
            fireables.Guns[i].LockRotation = true;
        }
    }

    /// <summary>
    /// Fills every material slot of every MeshRenderer under the gun with the same material,
    /// keeping each renderer's slot count.
    /// </summary>
    protected void SetGunShader(Gun gun, Material mat)
    {
        var meshRenders = gun.GetComponentsInChildren<MeshRenderer>();
        foreach (var meshRenderer in meshRenders)
        {
            var materials = new Material[meshRenderer.sharedMaterials.Length];
            for (int i = 0; i < materials.Length; i++)
            {
                materials[i] = mat;
            }
            meshRenderer.sharedMaterials = materials;
        }
    }

    /// <summary>
    /// Weapon recolors gun barrels, Armor every renderer under the ship, and Speed the tracks; any
    /// other slot changes nothing but still resets the timer.
    /// </summary>
    public void CreateNewSet(UpgradeSlotType slot, int level, bool selected)
    {
        switch (slot)
        {
            case UpgradeSlotType.Weapon:
                SetGunShader(selected ? SeletedGunMaterial : defaultShipMaterial);
                break;
            case UpgradeSlotType.Armor:
                SetShipShader(selected ? ShipSeletedMaterial : defaultShipMaterial);
                break;
            case UpgradeSlotType.Speed:
                // Speed highlights the track renderers, through SetTracksShader.
                SetTracksShader(selected ? TracksSelectedMaterial : _defaultTrackMaterial);
                break;

        }
        // Restarting at zero makes the pulse start at its peak: (cos 0 + 1) / 2 * 0.5 = 0.5.
        timer = 0f;
    }

    public void ResetAllMaterials()
    {
    }


    protected void SetShipShader(Material mat)
    {
        // Every Renderer in the hierarchy is included, so track and gun renderers receive this
        // material too.
        var meshRenders = GetComponentsInChildren<Renderer>();
        foreach (var renderer in meshRenders)
        {
            renderer.sharedMaterial = mat;
        }
    }

    protected void SetGunShader(Material mat)
    {
        // A null material leaves the guns unchanged, so a missing default body material never
        // clears them.
        if (mat != null)
        {
            foreach (var fireable in Fireables)
            {
                foreach (var gun in fireable.Guns)
                {
                    if (gun.Barrels != null)
                    {
                        foreach (var barrel in gun.Barrels)
                        {
                            if (barrel != null)
                            {
                                // The barrel's own renderer is set first, and then every
                                // MeshRenderer beneath it.
                                var meshRenderer = barrel.GetComponent<MeshRenderer>();
                                if (meshRenderer != null)
                                {
                                    meshRenderer.sharedMaterial = mat;
                                }

                                var renderers = barrel.GetComponentsInChildren<MeshRenderer>();
                                if (renderers != null)
                                {
                                    foreach (var r in renderers)
                                    {
                                        r.sharedMaterial = mat;
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
    }

    protected void SetTracksShader(Material[] mats)
    {
        // Every track renderer takes the same materials, one per slot.
        foreach (var track in shipInfo.Tracks)
        {
            track.sharedMaterials = mats;
        }
    }

    public override void ShipStatsChanged()
    {
        base.ShipStatsChanged();
    }

    public override void SetSpecialGun(string ID)
    {
        base.SetSpecialGun(ID);
        // Disable Automatic firing in shop / hangar
        foreach (var fireable in Fireables)
        {
            foreach (var gun in fireable.Guns)
            {
                // Only the first BehaviorTree found under each gun is disabled.
                var bt = gun.GetComponentInChildren<BehaviorDesigner.Runtime.BehaviorTree>();
                if (bt != null)
                {
                    bt.enabled = false;
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        timer += Time.deltaTime;
        if (_seletedGunMaterial != null)
        {
            // The value runs from 0.5 down to 0 and back with a period of π seconds; at timer ≈
            // 1.57, cos(π) = -1 gives 0.
            _seletedGunMaterial.SetFloat("_blend", (Mathf.Cos(timer * 2f) + 1) / 2f * 0.5f);
        }
        if (_seletedShipMaterial != null)
        {
            _seletedShipMaterial.SetFloat("_blend", (Mathf.Cos(timer * 2f) + 1) / 2f * 0.5f);
        }
        if (_seletedTracksMaterial != null)
        {
            foreach (var track in _seletedTracksMaterial)
            {
                track.SetFloat("_blend", (Mathf.Cos(timer * 2f) + 1) / 2f * 0.5f);
            }
        }
    }
}
