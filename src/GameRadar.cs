/*
 * Feeds the Radar base class from EventManager events. Registered enemies, allies and destinations
 * get blips from their prefabs, and deaths or unregistration remove those blips. Registering the
 * player sets player and initialises the radar. Radar rotation comes from the camera yaw broadcast
 * rather than from the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameRadar : Radar 
{
	private float yaw;

	public Image TargetSprite;
	private RectTransform target;

	private void OnEnable()
	{
		EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
		EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;
		EventManager.OnRegisterAlly += EventManager_OnRegisterAlly;
		EventManager.OnRegisterTargetEnemy += EventManager_OnRegisterTargetEnemy;

		EventManager.OnAllyKilled += EventManager_OnAllyKilled;
		EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
		EventManager.OnRegisterDestination += EventManager_OnRegisterDestination;
		EventManager.OnUnregisterDestination += EventManager_OnUnregisterDestination;
		EventManager.OnCameraYawChanged += EventManager_OnCameraYawChanged;

		// Cached here because the target-enemy handler copies its sizeDelta onto existing blips.
		target = TargetSprite.GetComponent<RectTransform>();
    }

    private void OnDisable()
	{
		EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
		EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
		EventManager.OnRegisterAlly -= EventManager_OnRegisterAlly;
		EventManager.OnRegisterTargetEnemy -= EventManager_OnRegisterTargetEnemy;

		EventManager.OnAllyKilled -= EventManager_OnAllyKilled;
		EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
		EventManager.OnRegisterDestination -= EventManager_OnRegisterDestination;
		EventManager.OnUnregisterDestination -= EventManager_OnUnregisterDestination;
		EventManager.OnCameraYawChanged -= EventManager_OnCameraYawChanged;
	}

	private void EventManager_OnRegisterTargetEnemy(Transform item)
	{
		// An enemy already on the radar keeps its blip but takes the target sprite and size;
		// otherwise a new blip is made with the target sprite.
		var foundBlip = Blips.Find(x => x.target == item);

		if (foundBlip != null)
		{
			foundBlip.image.sprite = TargetSprite.sprite;
			foundBlip.image.GetComponent<RectTransform>().sizeDelta = target.sizeDelta;
		}
		else SetEntitiy (item, TargetSprite);


	}
	void EventManager_OnRegisterAlly (Transform item) {
		SetEntitiy (item, AllyPrefab);
	}

	private void EventManager_OnAllyKilled (Transform item)
	{
		RemoveEntity (item);
	}

	private void EventManager_OnRegisterDestination(Transform item)
	{
		SetEntitiy(item, DestinationPrefab);
	}

	private void EventManager_OnUnregisterDestination(Transform item)
	{
		RemoveEntity(item);
	}

	private void EventManager_OnRegisterPlayer(Transform item)
	{
		player = item;
		Initialize();
	}

	private void EventManager_OnRegisterEnemy(Transform item)
	{
		SetEntitiy(item, EnemyPrefab);
	}

	private void EventManager_OnEnemyKilled(Transform item)
	{
		RemoveEntity(item);
	}

	void EventManager_OnCameraYawChanged (float item) {
		yaw = item;
	}

	protected override float GetPlayerRotation()
	{
		// Returns the last yaw received, which is 0 until the camera first broadcasts.
		return yaw;
	}
}
