// Stand-in for the homeland world server's store and bag (base_url + ShopProp, UseProp): prices from
// the prop catalogue (data/homeland/propcatalog.json, the same as catalog.ab's), each player's gems
// and bag (HomelandPlayer), the props allowed once a day, and the plots a prop changes.
namespace ProgramServer;

static class HomelandProps
{
    /// <summary>Props allowed once a day (type, id): the energy drink and the gem card.</summary>
    static readonly (int, int)[] Daily = { (0, 3), (0, 4) };
    const long SelfBuffSeconds = 3600, ShieldSeconds = 86400;
    const int LordCards = 2, MeteorDamage = 50, CapturedHP = 200;


    public static void Map(GameServer s)
    {
        var st = s.State;

        // Fields account, type, id: a prop the store sells (Shop != 0) for its Cost in gems.
        // prop[0] is the new gem total, prop[1] the prop with its new count.
        s.MapBase("shop/buy", r =>
        {
            var w = st.Homeland;
            var p = w.Player(r["account"], st.Now());
            if (!int.TryParse(r["type"], out int type) || !int.TryParse(r["id"], out int id)
                || !w.Props.TryGetValue((type, id), out var prop) || (int)prop["Shop"] == 0 || (int)prop["Cost"] < 0)
                return Reply.Code(0, "不出售的道具");
            int cost = (int)prop["Cost"];
            if (p.Gems < cost) return Reply.Code(-3, "宝石不足");
            p.Gems -= cost;
            w.Give(p, type, id, 1);
            return Reply.Json(new { code = 1, prop = new[] { new { type = 0, id = 0, amount = p.Gems }, new { type, id, amount = p.Bag[(type, id)] } } });
        });

        // Fields account, type, id, bid (type 1: one plot SID; type 2: a line of SIDs joined by "_").
        // Code 1: amount = what is left of the prop, value = the transfer card's new HP or the lord
        // cards held after the rune, blocks = the changed plots; novice_expires when an attack ends
        // the user's novice protection. -41: a once-a-day prop already used today.
        s.MapBase("bag/useProp", r =>
        {
            var w = st.Homeland;
            long now = st.Now();
            var p = w.Player(r["account"], now);
            if (!int.TryParse(r["type"], out int type) || !int.TryParse(r["id"], out int id) || !w.Props.ContainsKey((type, id)))
                return Reply.Code(0, "没有这个道具");
            if (p.Bag.GetValueOrDefault((type, id)) <= 0) return Reply.Code(-4, "道具数量不足");
            string today = HomelandWorld.Day(now);
            bool daily = Daily.Contains((type, id));
            if (daily && st.PropUsedOn.GetValueOrDefault((p.Account, type, id)) == today) return Reply.Code(-41, "当天已经使用");

            var targets = new List<Plot>();
            foreach (var sid in r["bid"].Split('_', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!int.TryParse(sid, out int n) || !w.Map.Plots.TryGetValue(n, out var plot)) return Reply.Code(0, "不能选择的土地");
                if (!w.Map.IsBase(n)) targets.Add(plot);   // system land: a line passes it by, a single target is refused
                else if (type != 2) return Reply.Code(0, "不可以选择系统用地");
            }
            var changed = new List<Plot>();
            float value = 0;
            bool attack = false;
            string error = (type, id) switch
            {
                (0, 2) => Shield(),
                (0, 3) or (0, 4) => SelfBuff(),
                (1, 2) => Rune(),
                (1, 3) => Transfer(),
                (1, 4) => Lord(),
                (2, 1) => Meteor(),
                _ => "这个道具不能使用",
            };
            if (error != null) return Reply.Code(0, error);

            p.Bag[(type, id)]--;
            if (daily) st.PropUsedOn[(p.Account, type, id)] = today;
            var blocks = changed.Distinct().Select(x => w.Record(x, now)).ToList();
            if (attack && p.NoviceUntil > now)
            {
                p.NoviceUntil = now;
                foreach (var own in w.Map.OwnedBy(p.Account)) own.Buffs.RemoveAll(b => b.Id == "01");
                return Reply.Json(new { code = 1, amount = p.Bag[(type, id)], value, blocks, novice_expires = now });
            }
            return Reply.Json(new { code = 1, amount = p.Bag[(type, id)], value, blocks });

            bool One() => targets.Count == 1;
            bool Neutral(Plot x) => x.Owner == "";
            string SelfBuff()
            {
                p.SelfBuffs["0" + id] = Math.Max(now, p.SelfBuffs.GetValueOrDefault("0" + id)) + SelfBuffSeconds;
                return null;
            }
            string Shield()
            {
                foreach (var own in w.Map.OwnedBy(p.Account))
                {
                    own.Buffs.RemoveAll(b => b.Id == "02");
                    own.Buffs.Add(new PlotBuff { Id = "02", Until = now + ShieldSeconds });
                    changed.Add(own);
                }
                return null;
            }
            string Transfer()
            {
                if (!One() || targets[0].Owner != p.Account) return "只能对自己的领土使用";
                if (targets[0].PresentHP >= targets[0].HP) return "土地血量已到上限";
                targets[0].PresentHP = targets[0].HP;
                value = targets[0].HP;
                changed.Add(targets[0]);
                return null;
            }
            string Lord()
            {
                if (!One() || !Neutral(targets[0])) return "只能对无主的土地使用";
                if (!Neighbours(w.Map, targets[0]).Any(x => x.Owner == p.Account || x.Sid == p.BaseId)) return "不能对不接壤的领地使用";
                Take(targets[0]);
                return null;
            }
            // The player moves to a free plot: the old land goes back to no one, and lord cards come with it.
            string Rune()
            {
                if (!One() || !Neutral(targets[0])) return "只能对无主的土地使用";
                foreach (var own in w.Map.OwnedBy(p.Account).ToList())
                {
                    (own.Owner, own.PresentHP) = ("", own.HP);
                    own.Buffs.Clear();
                    changed.Add(own);
                }
                Take(targets[0]);
                w.Give(p, 1, 4, LordCards);
                value = p.Bag[(1, 4)];
                return null;
            }
            void Take(Plot x)
            {
                (x.Owner, x.HP, x.PresentHP) = (p.Account, CapturedHP, CapturedHP);
                p.BaseId = -1;
                changed.Add(x);
            }
            // Each other player's plot in the line loses MeteorDamage HP (down to 1); a shield takes the
            // hit instead and goes; land under novice protection is spared.
            string Meteor()
            {
                if (targets.Count is < 1 or > 3) return "选择了错误的目标";
                attack = true;
                foreach (var x in targets.Where(x => !Neutral(x) && x.Owner != p.Account))
                {
                    if (x.Buffs.Any(b => b.Id == "01" && (b.Until == -1 || b.Until > now))
                        || w.Players.TryGetValue(x.Owner, out var o) && o.NoviceUntil > now) continue;
                    if (x.Buffs.RemoveAll(b => b.Id == "02" && (b.Until == -1 || b.Until > now)) == 0)
                        x.PresentHP = Math.Max(1, x.PresentHP - MeteorDamage);
                    changed.Add(x);
                }
                return null;
            }
        });
    }

    /// <summary>The six plots around one (rows ±1 lie half a plot right on odd rows).</summary>
    public static IEnumerable<Plot> Neighbours(HomelandMap map, Plot x)
    {
        int shift = x.Row % 2 == 1 ? 0 : -1;
        var cells = new[] { (x.Col - 1, x.Row), (x.Col + 1, x.Row), (x.Col + shift, x.Row - 1), (x.Col + shift + 1, x.Row - 1),
            (x.Col + shift, x.Row + 1), (x.Col + shift + 1, x.Row + 1) };
        return map.Plots.Values.Where(q => cells.Contains((q.Col, q.Row)));
    }
}

public sealed partial class State
{
    /// <summary>The day (HomelandWorld.Day) each once-a-day prop was last used: (account, type, id) → day.</summary>
    public readonly Dictionary<(string, int, int), string> PropUsedOn = new();
}
