using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class TurnManagerTests : SceneTest
{
    [Fact]
    public void TurnsGoByInitiativeAndTheDeadGetNoMore()
    {
        var turns = new GameObject("Battle Manager").AddComponent<TurnManager>();
        var started = new List<string>();
        var onTurnStarted = new UnityEvent<CombatEntity>();
        onTurnStarted.AddListener(fighter => started.Add(fighter.EntityName));
        Engine.Set(turns, "_onTurnStarted", onTurnStarted);
        CombatEntity Fighter(string name, int initiative)
        {
            var fighter = new GameObject(name).AddComponent<CombatEntity>();
            Engine.Set(fighter, "EntityName", name);
            Engine.Set(fighter, "_turnManager", turns);
            fighter.Initiative = initiative;
            return fighter;
        }
        CombatEntity a = Fighter("A", 5), b = Fighter("B", 10), c = Fighter("C", 1);

        turns.StartTurns(new List<CombatEntity> { a, b, c });
        turns.AlterEntityInitiative(c, 20); // C still waits this round, so it moves up
        turns.FinishCurrentTurn();
        c.TakeDamage(100);                  // C dies on its own turn, so A's turn starts
        b.TakeDamage(100);                  // B dies while waiting for the next round
        turns.FinishCurrentTurn();

        Assert.Equal(new[] { "B", "C", "A", "A" }, started);
    }
}
