// Does the Android host's part in starting the app: hands the app's assembly to the stand-in device, which
// creates and starts it, then takes the user's commands from standard input.
new Android.Emulation.Device(typeof(TraceCargasX.App).Assembly).Run(System.Console.In, System.Console.Out);
