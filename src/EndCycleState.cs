/*
 * On entering, plays the sun's tween to the next day, starts a new cycle on every farm, then moves
 * to FarmSelectState with the first world selected.
 */
using UnityEngine;
using System.Collections;

public class EndCycleState : GameStateBase
{
    public override IEnumerator OnEnter( string prevState )
    {
        GameObject sun = GameObject.Find( "Sun" );
        DayNightCycle dayNight = sun.GetComponent<DayNightCycle>();
        IEnumerator tween = dayNight.TweenToNextDay();
        // Stepping the tween here, one frame per step, means the farms start only after the sun
        // animation ends.
        while( tween.MoveNext() )
        {
            yield return null;
        }

        foreach (CropGrid farm in WorldsManager.Instance.Farms )
        {
            farm.BeginCycle();
        }

        GameStateMachine.Instance.FarmSelectState.NextWorld = WorldsManager.Instance.Worlds[0];
        context.TransitionTo( "FarmSelectState" );
        
    }

    public override IEnumerator OnExit( string nextState )
    {
        yield break;
    }
}
