// The library's example: checks the player names given on the command line (or two samples)
// against the library's name rule and prints each one's visible length and verdict.
using Lordemex.SharedLogic.Text;

var names = args.Length > 0 ? args : new[] { "#cFF0000青云#r剑客", "#r#b" };
foreach (var name in names)
{
    Console.WriteLine(
        $"{name}: visible length {PlayerNameRule.VisibleLength(name)}, " +
        (PlayerNameRule.IsValidLength(name) ? "valid" : "invalid"));
}
