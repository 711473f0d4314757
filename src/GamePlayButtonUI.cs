/*
 * Sets up a UI button by its ButtonType and performs the matching game action when it is clicked.
 * Awake hooks the click and may rewrite Type or the label from the current mission state, so
 * OnClick acts on the rewritten type rather than the inspector value. Daily missions turn both
 * next and restart buttons into difficulty completion, and the last mission does the same for the
 * next button.
 */
using UnityEngine;
using WelbeVel.UI;
using UnityEngine.UI;

[RequireComponent(typeof(UIButton))]
public class GamePlayButtonUI : MonoBehaviour 
{
	public enum ButtonType { NextMission, RestartMission, UpradeMenu, LoadMenu, CompletedDifficulty, NextWave, QuitEndless, ReplayEndless, EndEndless }
	public ButtonType Type;
	
	protected UIButton UIButton;
	
	public bool VariableState;
	
	protected virtual void Awake()
	{
		UIButton = GetComponent<UIButton>();
		// OnClick is virtual, so this listener reaches a subclass override.
		UIButton.onClick.AddListener(OnClick);
		
		switch(Type)
		{
			case ButtonType.NextMission:
				
				if(LoadInScenes.Instance.isDailyMission)
				{
					Type = ButtonType.CompletedDifficulty;
				}
				else if(!LoadInScenes.Instance.isSpecialMission)
				{
					int currentMission = LoadInScenes.Instance.CurrentMission;
					
					// The last regular mission finishes the difficulty instead.
					if(currentMission == LevelManager.LastLevelIndex)
					{
						Type = ButtonType.CompletedDifficulty;
					}
				}
				else
				{
					int specialMission = LoadInScenes.Instance.CurrentSpecialMission;
					
					// The special mission before the last one counts as the end of the difficulty.
					if(specialMission+1 == LevelManager.LastSpecialMissionIndex)
					{
						Type = ButtonType.CompletedDifficulty;
					}
				}
			break;
				
			case ButtonType.RestartMission:
			
				if(LoadInScenes.Instance.isDailyMission)
				{
					Type = ButtonType.CompletedDifficulty;
				}
				else
				{
					Text buttonText = GetComponentInChildren<Text>();
					
					// VariableState gates relabelling. When an endless run is active, the restart
					// button also becomes an end-run button.
					if(VariableState)
						if (EndlessManager.Instance != null)
						{
							buttonText.text = I2.Loc.ScriptLocalization.Get("Pause Screen/End Run Button");
							Type = ButtonType.EndEndless;
						}
						else
						{
							buttonText.text = I2.Loc.ScriptLocalization.Get("Pause Screen/Restart Mission Button");
						}
				}
				break;
				
			case ButtonType.LoadMenu:
				
				Text abortButtonText = GetComponentInChildren<Text>();
				
				// Only the label changes here; the type stays LoadMenu.
				if(VariableState)
					if (EndlessManager.Instance != null)
					{
						abortButtonText.text = I2.Loc.ScriptLocalization.Get("Pause Screen/Abort Endless Button");
					}
					else
					{
						abortButtonText.text = I2.Loc.ScriptLocalization.Get("Pause Screen/Abort Mission Button");
					}
				
			break;
		}
	}
	
	protected virtual void OnClick()
	{
		switch(Type)
		{
			case ButtonType.NextMission:
			
				if(LoadInScenes.Instance.isSpecialMission)
				{
					int specialMission = LoadInScenes.Instance.CurrentSpecialMission;
					// On the last special mission nothing is loaded.
					if(specialMission < LevelManager.LastSpecialMissionIndex)
					{
						EventManager.LoadNextSpecialMission();
					}
				}
				else
				{
					int currentMission = LoadInScenes.Instance.CurrentMission;
				
					// From mission 28 on, only the mechs may continue; any other ship gets a message
					// instead.
					if(currentMission >= 28)
					{
						int shipId = Account.Instance.CurrentShipIndex;
						if (shipId == (int)TankType.US_MechWalker || shipId == (int)TankType.UK_MechStrider || shipId == (int)TankType.DE_MechPanzer || shipId == (int)TankType.JP_MechTitan)
						{
							EventManager.LoadNextMission();
						}
						else
						{
							MenuManager.Instance.OpenMenu("WrongMechMessage",false, true);					
						}
					}
					else
					{
						EventManager.LoadNextMission();
					}
				}
				
			break;
			
			case ButtonType.RestartMission:
				EventManager.RestartMission();
			break;
			
			case ButtonType.UpradeMenu:
				// Requests the Upgrades menu in the GUI scene, then loads the menu.
				MenuManager.OpenMenuInScene("Upgrades", "GUI");
				EventManager.LoadMenu();
			break;
			
			case ButtonType.LoadMenu:
				EventManager.LoadMenu();
			break;
			
			case ButtonType.CompletedDifficulty:
				EventManager.DifficultyCompleted();
			break;
			
			case ButtonType.NextWave:
				MenuManager.Instance.CloseMenu("WaveComplete");
				// Requires a live EndlessManager instance.
				EndlessManager.Instance.LoadNextWave();
			break;
			
			case ButtonType.QuitEndless:
				MenuManager.Instance.OpenMenu("EndofEndless", true, true);
			break;
			
			case ButtonType.ReplayEndless:
				EventManager.RestartEndless();
			break;
			
			case ButtonType.EndEndless:
			// Time scale is set back to 1 before the menu closes and the current wave is reported
			// as failed.
			Time.timeScale = 1f;
			MenuManager.Instance.CloseCurrentMenu(false);
			EventManager.WaveFailed(EndlessManager.Instance.CurrentWave);
			break;
			
		}
	}
}
