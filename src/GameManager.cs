/*
 * Keeps the registry of mission units, fed by EventManager registration and death events. Allies
 * are collected as targets, enemies as enemies and navigation agents as agents. Each list is
 * republished to the Behavior Designer global variables Targets, Enemy and Agents whenever a unit
 * registers, and Agents also when one dies. Registered AI units get navigation priorities, with
 * allies counting from 1 and enemies from 11. It also answers random-enemy requests, spawns the
 * destruction effect for dead enemies and pushes the first accelerometer reading in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;

public class GameManager : MonoBehaviour
{
    public GameObject EnemyDestroyedEffect;

    int allyCounter = 1;
    int priorityCounter = 11;

    List<GameObject> enemyTargetsList = new List<GameObject>();
    List<GameObject> enemysList = new List<GameObject>();
    List<GameObject> navAgentList = new List<GameObject>();

    void OnEnable()
    {
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
        EventManager.OnRegisterAlly += EventManager_OnRegisterAlly;
        EventManager.OnRegisterNavAgent += EventManager_OnRegisterNavAgent;
        EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;
        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
        EventManager.OnAgentKilled += EventManager_OnAgentKilled;
        EventManager.OnRequestRandomEnemy += OnRequestRandomEnemy;
        // Resets on every enable, so enemy priorities restart at 11 while ally priorities keep
        // counting up.
        priorityCounter = 11;
    }

    Transform OnRequestRandomEnemy(Transform item)
    {
        
        // Returns null when no enemy is alive. Otherwise the first living enemy from a random
        // entry onward, wrapping round the list.
        if (enemysList != null && enemysList.Count > 0)
        {
            bool hasAliveEnemy = false;
            for (int i = 0; i < enemysList.Count; i++)
            {
                if (enemysList[i] != null && enemysList[i].GetComponent<Health>().IsAlive())
                {
                    hasAliveEnemy = true;
                    break;
                }
            }
            
            if (hasAliveEnemy)
            {
                var random = Random.Range(0, enemysList.Count);
                // The index walks from the random start and wraps, visiting each entry once: with
                // 4 entries and start 2 it checks 2, 3, 0, 1. Every non-null entry must carry a
                // Health component.
                for (int i = 0; i < enemysList.Count; i++, random = (random + 1) % enemysList.Count)
                {
                    if (enemysList[random] != null && enemysList[random].GetComponent<Health>().IsAlive())
                    {
                        return enemysList[random].transform;
                    }
                }
            }
        }
        return null;
    }

    void OnDisable()
    {
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
        EventManager.OnRegisterAlly -= EventManager_OnRegisterAlly;
        EventManager.OnRegisterNavAgent -= EventManager_OnRegisterNavAgent;
        EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
        EventManager.OnAgentKilled -= EventManager_OnAgentKilled;
        EventManager.OnRequestRandomEnemy -= OnRequestRandomEnemy;
    }

    private void Start()
    {
        EventManager.SetXAcceleration(Input.acceleration.x);
        EventManager.SetYAcceleration(Input.acceleration.y);
    }

    private void EventManager_OnRegisterPlayer(Transform item)
    {
    }

    private void EventManager_OnRegisterAlly(Transform item)
    {
        // Allies go into the enemy targets list, and duplicates are skipped.
        AddEnemyTarget(item.gameObject);
        var ai = item.GetComponent<EnemyTankAI>();
        if (ai != null)
        {
            // The counter advances only for units that have an EnemyTankAI, so other units use up
            // no priority number.
            ai.SetNavAgentPriority(allyCounter);
            allyCounter++;
        }
    }

    private void AddEnemyTarget(GameObject item)
    {
        if(!enemyTargetsList.Contains(item))
        {
            enemyTargetsList.Add(item);
        }
        GlobalVariables.Instance.SetVariable("Targets", (SharedGameObjectList)enemyTargetsList);
    }

    private void EventManager_OnRegisterEnemy(Transform item)
    {
        EnemyTankAI ai = item.GetComponent<EnemyTankAI>();
        if (ai != null)
        {
            ai.SetNavAgentPriority(priorityCounter);
            priorityCounter++;
        }
        
        // Killed enemies are not removed from this list here; OnRequestRandomEnemy filters them
        // out through Health.IsAlive.
        if(!enemysList.Contains(item.gameObject))
        {
            enemysList.Add(item.gameObject);
        }
        GlobalVariables.Instance.SetVariable("Enemy", (SharedGameObjectList)enemysList);
    }

    void EventManager_OnEnemyKilled(Transform item)
    {
        // The effect instance comes from the projectile spawn request and is placed at the dead
        // unit's position.
        var vfx = EventManager.RequestSpawnProjectile(EnemyDestroyedEffect);
        vfx.transform.position = item.transform.position;
    }

    private void EventManager_OnRegisterNavAgent(Transform item)
    {
        if (!navAgentList.Contains(item.gameObject))
        {
            navAgentList.Add(item.gameObject);
        }
        GlobalVariables.Instance.SetVariable("Agents", (SharedGameObjectList)navAgentList);
    }
    private void EventManager_OnAgentKilled(Transform item)
    {
        // Removes by root GameObject. An agent that is not in the list leaves it unchanged, but
        // the variable is republished anyway.
        navAgentList.Remove(item.root.gameObject);
        GlobalVariables.Instance.SetVariable("Agents", (SharedGameObjectList)navAgentList);
    }

}
