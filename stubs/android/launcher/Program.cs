// The phone's launcher: gives the app its data folder (SOLLAZA_DATA) and locale (SOLLAZA_LOCALE), starts the
// activity marked MainLauncher, prints the screen, then runs one command a line from standard input.
using System;
using Xamarin.Forms.Platform.Android;

Phone.Start(typeof(sollaza.Droid.MainActivity).Assembly);
Console.WriteLine(Phone.Screen());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
	Console.WriteLine("> " + line);
	Console.WriteLine(Phone.Run(line));
}
