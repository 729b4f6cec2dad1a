// Stand-in for the game's score and user server: it answers both names that the app uses,
// game-scores.example and game-users.example (the phone reaches it through http_proxy), and
// keeps users and scores in memory while it runs.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.CreateBuilder(args).Build();
var users = new Dictionary<string, string>();
var scores = new List<(string Name, int Points, string Date)>();

// A device's user name, or ERRORx0001 when the device has none.
app.MapGet("/getUser.php", (string DeviceID) =>
{
    lock (users) return users.TryGetValue(DeviceID, out string name) ? name : "ERRORx0001";
});

app.MapGet("/setUser.php", (string DeviceID, string Username) =>
{
    lock (users)
    {
        if (users.ContainsValue(Username)) return "exists";
        users[DeviceID] = Username;
        return "success";
    }
});

app.MapGet("/sendscore.php", (string name, int points, string date) =>
{
    lock (scores) scores.Add((name, points, date));
    return "success";
});

// The shared table, best first.
app.MapGet("/gethighscores.php", () =>
{
    lock (scores)
    {
        var table = new XElement("scores", scores.OrderByDescending(s => s.Points).Select(s =>
            new XElement("score", new XElement("name", s.Name), new XElement("points", s.Points), new XElement("date", s.Date))));
        return Results.Text(table.ToString(), "text/xml");
    }
});

app.Run();
