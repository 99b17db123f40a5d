/*
 * FenlarioCallsLibrary example: does the desktop host's part. It sets the four callbacks to print what they get,
 * calls InitFenlario (the SDK then starts the stand-in device connector named in fenlario.config.json), and reads
 * commands, one a line:  ring|offhook|hold|mute <device id> [on|off]  (on when left out), and  quit.
 */
using FenlarioCallsLibrary;

FenlarioCalls.fenlario_event_device_attached_callback = (_, device) => Console.WriteLine($"attached: {device.deviceName} as {device.deviceId}");
FenlarioCalls.fenlario_event_device_removed_callback = (_, id) => Console.WriteLine($"removed: {id}");
FenlarioCalls.fenlario_event_button_data_translated_callback = (id, input) => Console.WriteLine($"button: {id} {input.translatedInData} {input.buttonInData}");
FenlarioCalls.fenlario_log_callback = (_, message) => Console.WriteLine($"log: {message.TrimEnd()}");

FenlarioCalls.InitFenlario("");

while (Console.ReadLine() is { } line && line.Trim() != "quit")
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length is < 2 or > 3 || !int.TryParse(words[1], out var id) || (words.Length == 3 && words[2] is not ("on" or "off")))
    {
        Console.WriteLine("commands: ring|offhook|hold|mute <device id> [on|off], quit");
        continue;
    }

    var on = words.Length == 2 || words[2] == "on";
    switch (words[0])
    {
        case "ring": FenlarioCalls.Ringing(id, on); break;
        case "offhook": FenlarioCalls.SetOffHook(id, on); break;
        case "hold": FenlarioCalls.SetHold(id, on); break;
        case "mute": FenlarioCalls.Mute(id, on); break;
        default: Console.WriteLine("commands: ring|offhook|hold|mute <device id> [on|off], quit"); break;
    }
}

FenlarioCalls.UninitFenlario();
await Task.Delay(500); // UninitFenlario doesn't wait for the teardowns to finish
