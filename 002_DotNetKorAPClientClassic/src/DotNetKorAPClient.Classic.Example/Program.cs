/*
 * Command-line demo of the client. It gets an Auth either from a token argument or by an
 * interactive OWID sign-in, then prints the user name. It runs a Poliqarp KWIC search for the
 * first argument and prints the hits of the first page in aligned columns. Last, it prints three
 * match infos from each of two samplers. Every call that takes the Auth runs inside the using
 * block, before the Auth is disposed.
 */
using System;
using System.Linq;
using DotNetKorAPClient.Sampler;
using DotNetKorAPClient.Sampler.Abstract;

namespace DotNetKorAPClient.Example
{
    public static class Program
    {
        // DotNetKorAPClient.Classic.Example.exe QUERY [TOKEN]: signs in with TOKEN, else through OWID.
        public static void Main(string[] args)
        {
            Auth auth;

            if (args.Length > 1)
            {
                auth = Auth.Create(args[1]);
            }
            else
            {
                // The out URL is the login page. SignIn comes only after the person presses Enter,
                // because it gives false until that page was opened and the sign-in done.
                auth = Auth.Create(out var url);
                Console.WriteLine("Open this URL, sign in, then press Enter: " + url);
                Console.ReadLine();

                if (!auth.SignIn())
                {
                    Console.WriteLine("Not signed in.");
                    return;
                }
            }

            using (auth)
            {
                Console.WriteLine("User: " + UserInfo.Create(auth).UserName);

                var search = KwicSearch.Create(auth, args[0], KwicSearch.QueryLanguage.poliqarp);
                Console.WriteLine($"{search.TotalResults} results, {search.MaxPages} pages");

                foreach (var kwic in search.CurrentPage.Matches.Select(m => m.SnippetClean))
                    Console.WriteLine($"{kwic[0],50}[{kwic[1]}]{kwic[2]}");

                Print("First results", new FristResultsSamplerStrategy(search));
                Print("Fisher-Yates", new FisherYatesSamplerStrategy(search));
            }
        }

        private static void Print(string name, AbstractSamplerStrategy sampler)
        {
            Console.WriteLine(name + ":");

            foreach (var info in sampler.GetMatchInfos(3))
            {
                Console.WriteLine($"  {info.Sigle} {info.Range} ({info.Author}: {info.Title}, {info.PubPlace} {info.Date:yyyy-MM-dd})");

                foreach (var token in info.LayerData)
                    Console.WriteLine("    " + string.Join(" ", token.SelectMany(f => f.Value.Select(l => $"{f.Key}/{l.Key}:{l.Value}"))));
            }
        }
    }
}
