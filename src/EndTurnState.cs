/*
 * Ends a turn: it clears the turn-complete flag and plays the day tween unless a bot is playing or
 * the current world is at the Grown stage. Then it runs each world's end-of-stage work one world
 * after another, advances the region's weather and hands the next pending world to
 * FarmSelectState.
 */
using UnityEngine;
using System.Collections;

public class EndTurnState : GameStateBase
{
    public override IEnumerator OnEnter( string prevState )
    {
        WorldsManager.Instance.IsTurnComplete = false;

        GameObject sun = GameObject.Find("Sun");
        bool skipAnim = false;
        if (!skipAnim)
        {
            DayNightCycle dayNight = sun.GetComponent<DayNightCycle>();
            if (!Bot.IsPlaying && WorldsManager.Instance.CurrentWorld.Simulation.GrowthStage != (int)CropFarm.Stages.Grown)
            {
                IEnumerator tween = dayNight.TweenToNextDay();
                while (tween.MoveNext())
                {
                    yield return null;
                }
            }

        }

        foreach (WorldMap world in WorldsManager.Instance.Worlds)
        {
            // Each worker runs to completion, one frame per step, before the next world's starts.
            IEnumerator worker = world.Simulation.EndStageWorker();
            while (worker.MoveNext())
            {
                yield return null;
            }
        }

        GameStateMachine.Instance.CurrentRegion.NextWeather();

        GameStateMachine.Instance.FarmSelectState.NextWorld = WorldsManager.Instance.GetNextPendingWorld();
        context.TransitionTo("FarmSelectState");
    }

    public override IEnumerator OnExit( string nextState )
    {
        yield break;
    }
}
