/*
 * Two buttons switch between two tab objects so that one is shown and the other hidden. Awake
 * wires both click listeners and opens the mine tab first. Each handler activates its own tab and
 * deactivates the other.
 */
using UnityEngine;
using WelbeVel.UI;

public class GoldMineManager : MonoBehaviour {



	#region SERIALIZE FIELDS

	[Header("Buttons")]
	[SerializeField] private WelbeVel.UI.UIButton btMine;
	[SerializeField] private WelbeVel.UI.UIButton btReward;

	[Header("Objects")]
	[SerializeField] private GameObject tabMine;
	[SerializeField] private GameObject tabReward;
	#endregion

	#region FLOW

	// Use this for initialization
	void Awake () {

		btMine.onClick.AddListener(onClickBtMine);
		btReward.onClick.AddListener(onClickBtReward);

		setGameobjectState(tabMine,true);
		setGameobjectState(tabReward,false);

	}
	#endregion

	#region PRIVATE METHOD

	private void onClickBtMine()
	{
		setGameobjectState(tabMine,true);
		setGameobjectState(tabReward,false);
	}

	private void onClickBtReward()
	{
		setGameobjectState(tabMine,false);
		setGameobjectState(tabReward,true);
	}

	private void setGameobjectState(GameObject tab, bool state)
	{
		// A null tab is skipped, so an unassigned field only disables toggling of that tab.
		if(tab != null)
			tab.SetActive(state);
	}
	#endregion
}
