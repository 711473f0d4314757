/*
 * A collectible that reacts to its first trigger contact. It applies its reward, reports it
 * through EventManager.Pickup, slides its first child to the touching object and then destroys
 * itself. IsPickupSpecial fixes the reported Value per type and marks power-up types, so the
 * account's count for that special power rises by one.
 */
using WelbeVel;
using UnityEngine;
using WelbeVel.Audio;
using DG.Tweening;

public class Pickup : MonoBehaviour
{
	public PickupType Type;
	SpecialType special;
	bool isSpecial;
	public AudioClip PickupSound;
	public float Value;

	bool pickedUp;

	public void SetPickup(float value)
	{
		Value = value;
        pickedUp = false;
	}

	void OnTriggerEnter(Collider other)
	{
        // Blocks repeat triggers during the 0.35-second tween that runs before Destroy.
        if (pickedUp)
        {
            return;
        }

		IsPickupSpecial ();
		if (isSpecial) {
			Singleton<Account>.Instance.SpecialPowerAmounts [special]++;
			Singleton<Account>.Instance.AccountChanged ();
		}
		EventManager.Pickup (Type,Value);
        pickedUp = true;
        if (other.transform.parent != null)
        {
            TweenToPosition(other.transform.parent.position);
        }
        else
        {
            TweenToPosition(other.transform.position);
        }
	}

    void TweenToPosition(Vector3 pos)
    {
        transform.GetChild(0).DOMove(pos, 0.35f).SetEase(Ease.Linear).OnComplete(()=>CompleteTween());
    }

    void CompleteTween()
    {
        if (PickupSound != null)
        {
            Singleton<AudioManager>.Instance.PlayOneShot(PickupSound, 1, SoundType.UI);
        }

        Destroy(gameObject);
    }

	/// <summary>
	/// Overwrites Value for each listed type, for example 5 for Gold and 200 for Cash. Other types
	/// keep the Value set by SetPickup or the inspector.
	/// </summary>
	void IsPickupSpecial()
	{
		isSpecial = false;
		switch (Type) {
		case PickupType.Repair:
			special = SpecialType.Repair;
			isSpecial = true;
			Value = 1;
			break;
		case PickupType.Gold:
			Value = 5;
			break;
		case PickupType.Cash:
			Value = 200;
			break;
		case PickupType.Torpedo:
			special = SpecialType.Torpedo;
			isSpecial = true;
			Value = 1;
			break;
		case PickupType.Airstrike:
			special = SpecialType.Airstrike;
			isSpecial = true;
			Value = 1;
			break;
		case PickupType.Flamethrower:
			special = SpecialType.Flamethrower;
			isSpecial = true;
			Value = 1;
			break;
		}
	}

	void OnSpecialAmountReceived(SpecialType type, int amount)
	{
		type = special;
	}
}
