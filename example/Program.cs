// The start: an optional first argument seeds Random; the two scenes are registered, the main menu
// is loaded and frames run from the commands on standard input.
using UnityEngine;
using UnityEngine.SceneManagement;

if (args.Length > 0)
{
    Random.InitState(int.Parse(args[0]));
}
Scenes.Register();
SceneManager.LoadScene("MainMenu");
Engine.Run(System.Console.In);
