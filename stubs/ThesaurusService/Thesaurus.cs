// Stand-in for the public synonym web service: a small HTTP server on 127.0.0.1 that answers the app's searches
// (GET /synonyme/search?format=application/json&q=TERM[&similar=true][&substring=true]) with JSON computed from the
// German data file synsets.txt shipped beside it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ThesaurusService
{
    public class Thesaurus
    {
        readonly List<(string term, string level)[]> synsets;

        public Thesaurus(string dataFile)
        {
            synsets = File.ReadLines(dataFile).Where(line => line.Trim() != "" && !line.StartsWith("#"))
                .Select(line => line.Split(';').Select(term => term.Split('|')).Select(parts => (parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : null)).ToArray())
                .ToList();
        }

        /// <summary>A term without the text in brackets, in lower case, as it is compared.</summary>
        static string Plain(string term) { return Regex.Replace(term, @"\(.*?\)", "").Trim().ToLowerInvariant(); }

        static int Levenshtein(string a, string b)
        {
            int[] row = Enumerable.Range(0, b.Length + 1).ToArray();
            for (int i = 1; i <= a.Length; i++)
            {
                int diagonal = row[0];
                row[0] = i;
                for (int j = 1; j <= b.Length; j++)
                {
                    int above = row[j];
                    row[j] = Math.Min(Math.Min(row[j] + 1, row[j - 1] + 1), diagonal + (a[i - 1] == b[j - 1] ? 0 : 1));
                    diagonal = above;
                }
            }
            return row[b.Length];
        }

        /// <summary>The answer to one search: the synsets holding the term, and similar and substring terms when asked.</summary>
        public string Answer(NameValueCollection query)
        {
            string q = Plain(query["q"] ?? "");
            IEnumerable<string> words = synsets.SelectMany(synset => synset.Select(t => t.term)).Distinct();
            var answer = new Dictionary<string, object>
            {
                ["metaData"] = new { apiVersion = "0.2", source = "stand-in data (synsets.txt)" },
                ["synsets"] = synsets.Select((synset, index) => new { synset, index }).Where(s => s.synset.Any(t => Plain(t.term) == q))
                    .Select(s => new { id = s.index + 1, categories = new string[0], terms = s.synset.Select(t => new { term = t.term, level = t.level }) }),
            };
            if (query["similar"] == "true")
                answer["similarterms"] = words.Select(w => new { term = w, distance = Levenshtein(Plain(w), q) }).Where(s => s.distance > 0)
                    .OrderBy(s => s.distance).ThenBy(s => s.term, StringComparer.Ordinal).Take(5);
            if (query["substring"] == "true")
                answer["substringterms"] = words.Where(w => Plain(w).Contains(q) && Plain(w) != q).Select(w => new { term = w });
            return JsonSerializer.Serialize(answer, new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull });
        }
    }

    /// <summary>Serves GET /synonyme/search on 127.0.0.1 with the answer of the function it is given.</summary>
    public class Server
    {
        readonly HttpListener listener = new HttpListener();
        public Func<NameValueCollection, string> Answer;

        public Server(int port, Func<NameValueCollection, string> answer)
        {
            Answer = answer;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                try
                {
                    if (context.Request.Url.AbsolutePath != "/synonyme/search") context.Response.StatusCode = 404;
                    else
                    {
                        byte[] body = Encoding.UTF8.GetBytes(Answer(HttpUtility.ParseQueryString(context.Request.Url.Query)));
                        context.Response.ContentType = "application/json; charset=utf-8";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                }
                catch (Exception) { context.Response.StatusCode = 500; }
                context.Response.Close();
            }
        }

        /// <summary>Arguments: the port (5080 if none).</summary>
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            new Server(port, new Thesaurus(Path.Combine(AppContext.BaseDirectory, "synsets.txt")).Answer);
            Console.WriteLine("synonym service stand-in on http://127.0.0.1:" + port + "/synonyme/search");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
