// Stand-in for the game's leaderboard web server: plain, in memory, on .NET's HTTP listener. It
// answers the three GETs that LeaderBoard sends, keeping each device's name and best score for
// each game, for all time, for today and for this week.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class LeaderboardServer : IDisposable
{
    const int ListSize = 7;

    class Entry
    {
        public string game;
        public string name;
        public int best;
        public int day;
        public DateTime dayDate;
        public int week;
        public DateTime weekStart;
    }

    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

    /// <summary>Listens on 127.0.0.1 at the port, under /leaderboard/inapp/public/.</summary>
    public LeaderboardServer(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/leaderboard/inapp/public/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        listener.Close();
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            JsonObject answer;
            lock (entries)
            {
                answer = Answer(context.Request.Url.Segments.Last(), context.Request.QueryString);
            }
            byte[] body = Encoding.UTF8.GetBytes(answer == null ? "not found" : answer.ToJsonString());
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        }
    }

    JsonObject Answer(string method, System.Collections.Specialized.NameValueCollection query)
    {
        switch (method)
        {
            case "get_send_score":
                {
                    Entry me = Record(query["name_game"], query["ime"], query["player_name"], query["score"]);
                    List<Entry> ranking = Ranking(me.game, e => e.best);
                    return new JsonObject
                    {
                        ["current_position"] = ranking.IndexOf(me) + 1,
                        ["score"] = me.best,
                        ["pre_player"] = List(ranking, e => new JsonObject { ["player_name"] = e.name, ["score"] = e.best }),
                    };
                }
            case "get_send_score_day":
                {
                    Entry me = Record(query["id_game"], query["imei"], query["name"], query["score"]);
                    List<Entry> ranking = Ranking(me.game, e => e.dayDate == DateTime.Today ? e.day : -1);
                    return new JsonObject
                    {
                        ["me"] = new JsonArray(new JsonObject { ["position"] = ranking.IndexOf(me) + 1, ["score"] = me.day }),
                        ["top_ten"] = List(ranking, e => new JsonObject { ["name"] = e.name, ["score"] = e.day }),
                    };
                }
            case "get_send_score_week":
                {
                    Entry me = Record(query["id_game"], query["imei"], query["name"], query["score"]);
                    List<Entry> ranking = Ranking(me.game, e => e.weekStart == WeekStart() ? e.week : -1);
                    return new JsonObject
                    {
                        ["current_position"] = ranking.IndexOf(me) + 1,
                        ["score"] = me.week,
                        ["top_ten"] = List(ranking, e => new JsonObject { ["name"] = e.name, ["score"] = e.week }),
                    };
                }
        }
        return null;
    }

    static DateTime WeekStart()
    {
        return DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
    }

    /// <summary>Keeps the device's name and raises its bests; today's and this week's start anew.</summary>
    Entry Record(string game, string device, string name, string score)
    {
        string key = game + "\n" + device;
        if (!entries.TryGetValue(key, out Entry e))
        {
            entries[key] = e = new Entry { game = game };
        }
        int s = int.TryParse(score, out int parsed) ? parsed : 0;
        e.name = name;
        e.best = Math.Max(e.best, s);
        e.day = e.dayDate == DateTime.Today ? Math.Max(e.day, s) : s;
        e.dayDate = DateTime.Today;
        e.week = e.weekStart == WeekStart() ? Math.Max(e.week, s) : s;
        e.weekStart = WeekStart();
        return e;
    }

    /// <summary>The game's players with a score in the period, best first.</summary>
    List<Entry> Ranking(string game, Func<Entry, int> score)
    {
        return entries.Values.Where(e => e.game == game && score(e) >= 0).OrderByDescending(score).ToList();
    }

    static JsonArray List(List<Entry> ranking, Func<Entry, JsonNode> row)
    {
        return new JsonArray(ranking.Take(ListSize).Select(row).ToArray());
    }
}
