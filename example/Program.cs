// The start: builds the battle scene with the loadout named on the command line and plays it from
// commands typed one a line on standard input.
using System;
using System.Linq;

var scene = BattleScene.Build(args);
var commands = new BattleCommands(scene);
commands.Settle();
Console.WriteLine(commands.Status());

string line;
while ((line = Console.ReadLine()) != null)
{
    if (!commands.Run(line))
    {
        Console.WriteLine(BattleCommands.Help);
        continue;
    }
    Console.WriteLine(commands.Status());
    if (commands.Picked)
    {
        Console.WriteLine("Unlocked: " + string.Join(", ", scene.Inventory.unlockedAbilities.Select(a => a.displayName)));
        break;
    }
    if (scene.Player == null) { break; }
}
