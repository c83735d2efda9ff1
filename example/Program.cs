// Starts the game (menu scene first) and reads the player's commands from standard input, one a line.
Host.Start();
string line;
while ((line = System.Console.ReadLine()) != null && Host.Execute(line)) { }
