// Stand-in for the game's PHP server: the in-memory state (seeded from seed.json) and the rule
// each endpoint applies to it. Every reply is a dictionary holding success, message_en and
// message_id (the Indonesian text) plus the endpoint's own fields. Not thread-safe by itself:
// Program runs every call under a lock on the store.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

// Catalogue and seed shapes: property names are the JSON keys the game reads (ItemData).
public class ShopItem
{
    public int id_item { get; set; }
    public string name { get; set; }
    public string short_description { get; set; }
    public string long_description { get; set; }
    public int price_coin { get; set; }
    public int price_diamond { get; set; }
    public int price_rupiah { get; set; }
    public int special_price_coin { get; set; }
    public int special_price_diamond { get; set; }
    public int special_price_rupiah { get; set; }
    public int can_buy_coin { get; set; }
    public int can_buy_diamond { get; set; }
    public int can_buy_rupiah { get; set; }
    public int is_purchasable { get; set; }
    public int item_value_coin { get; set; }
    public int item_value_diamond { get; set; }
    public int item_object_id { get; set; }
    public int category_id { get; set; }
    public int skin_category_id { get; set; }
}

public class SkinCategory
{
    public int id_skin_category { get; set; }
    public string skin_name { get; set; }
}

public class DailyReward
{
    public int day { get; set; }
    public int coin { get; set; }
    public int diamond { get; set; }
}

public class Seed
{
    public List<ShopItem> items { get; set; } = new List<ShopItem>();
    public List<SkinCategory> skin_categories { get; set; } = new List<SkinCategory>();
    public List<DailyReward> daily_rewards { get; set; } = new List<DailyReward>();
}

public class OwnedItem
{
    public int ItemId;
    public int Quantity;
    public bool Equipped;
}

public class User
{
    public int Id;
    public string Username;
    public string Email;
    public string Password;
    public int Level = 1;
    public int Xp;
    public int Coin = 500;
    public int Diamond = 10;
    public int HighScore;
    public string CodeInvite;
    public int ReferredBy;
    public DateTime CreatedAt;
    public List<OwnedItem> Inventory = new List<OwnedItem>();
    public int LastClaimedDay;
    public DateTime? LastClaimDate;
    public int DayStreak;
}

/// <summary>The request's fields, from a form or from a JSON object (numbers kept as text).</summary>
public class Fields
{
    private readonly Dictionary<string, string> values;

    public Fields(Dictionary<string, string> values)
    {
        this.values = values;
    }

    public string Str(string key)
    {
        return values.TryGetValue(key, out string v) ? v : null;
    }

    public int? Int(string key)
    {
        return int.TryParse(Str(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : null;
    }
}

public class Store
{
    private readonly Seed seed;
    private readonly Billing billing = new Billing();
    private readonly Dictionary<int, User> users = new Dictionary<int, User>();
    private readonly Random random = new Random();
    private int nextUserId = 1;

    public Store(string seedPath)
    {
        seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath));
    }

    public static Dictionary<string, object> Reply(bool success, string en, string id)
    {
        return new Dictionary<string, object> { ["success"] = success, ["message_en"] = en, ["message_id"] = id };
    }

    private static Dictionary<string, object> Fail(string en, string id)
    {
        return Reply(false, en, id);
    }

    private static Dictionary<string, object> NoUser()
    {
        return Fail("User not found.", "Pengguna tidak ditemukan.");
    }

    private static string Day(DateTime date)
    {
        return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    private User FindUser(Fields f)
    {
        int? id = f.Int("user_id");
        return id.HasValue && users.TryGetValue(id.Value, out User u) ? u : null;
    }

    private bool Taken(Func<User, string> field, string value, User except)
    {
        return users.Values.Any(u => u != except && string.Equals(field(u), value, StringComparison.OrdinalIgnoreCase));
    }

    // --- Accounts ---

    public Dictionary<string, object> Register(Fields f)
    {
        string username = f.Str("username"), email = f.Str("email"), password = f.Str("password");
        if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password))
            return Fail("All fields are required.", "Semua kolom wajib diisi.");
        if (Taken(u => u.Username, username, null))
            return Fail("Username is already taken.", "Username sudah digunakan.");
        if (Taken(u => u.Email, email, null))
            return Fail("Email is already registered.", "Email sudah terdaftar.");

        // The game's register form sends no invite code; an optional code_invite is accepted so
        // the referral count has something to count.
        string invite = f.Str("code_invite");
        User inviter = null;
        if (!string.IsNullOrWhiteSpace(invite))
        {
            inviter = users.Values.FirstOrDefault(u => string.Equals(u.CodeInvite, invite.Trim(), StringComparison.OrdinalIgnoreCase));
            if (inviter == null)
                return Fail("Invite code not found.", "Kode undangan tidak ditemukan.");
        }

        string code;
        do
        {
            code = new string(Enumerable.Range(0, 8).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[random.Next(32)]).ToArray());
        } while (users.Values.Any(u => u.CodeInvite == code));

        var user = new User
        {
            Id = nextUserId++, Username = username, Email = email, Password = password,
            CodeInvite = code, ReferredBy = inviter?.Id ?? 0, CreatedAt = DateTime.Now,
        };
        users[user.Id] = user;
        return Reply(true, "Registration successful. Please log in.", "Registrasi berhasil. Silakan login.");
    }

    public Dictionary<string, object> Login(Fields f)
    {
        string name = f.Str("username_or_email"), password = f.Str("password");
        User user = string.IsNullOrEmpty(name) ? null : users.Values.FirstOrDefault(u =>
            string.Equals(u.Username, name, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(u.Email, name, StringComparison.OrdinalIgnoreCase));
        if (user == null || user.Password != password)
            return Fail("Wrong username/email or password.", "Username/email atau kata sandi salah.");
        var r = Reply(true, "Login successful.", "Login berhasil.");
        r["user_id"] = user.Id;
        r["username"] = user.Username;
        r["email"] = user.Email;
        return r;
    }

    public Dictionary<string, object> GetProfile(Fields f)
    {
        User u = FindUser(f);
        if (u == null) return NoUser();
        var r = Reply(true, "Profile loaded.", "Profil berhasil dimuat.");
        r["data"] = new
        {
            username = u.Username, email = u.Email, id_profile = u.Id, level = u.Level, xp = u.Xp,
            coin = u.Coin, diamond = u.Diamond, high_score = u.HighScore, code_invite = u.CodeInvite,
        };
        r["inventory"] = InventoryOf(u);
        return r;
    }

    public Dictionary<string, object> UpdateProfile(Fields f)
    {
        User u = FindUser(f);
        if (u == null) return NoUser();
        string username = f.Str("username"), email = f.Str("email");
        bool hasName = !string.IsNullOrWhiteSpace(username), hasEmail = !string.IsNullOrWhiteSpace(email);
        if (f.Str("is_username_change") == "true" && !hasName)
            return Fail("A new username is required.", "Username baru wajib diisi.");
        if (!hasName && !hasEmail)
            return Fail("Nothing to update.", "Tidak ada data yang diubah.");
        if (hasName && Taken(x => x.Username, username, u))
            return Fail("Username is already taken.", "Username sudah digunakan.");
        if (hasEmail && Taken(x => x.Email, email, u))
            return Fail("Email is already registered.", "Email sudah terdaftar.");
        if (hasName) u.Username = username;
        if (hasEmail) u.Email = email;
        return Reply(true, "Profile updated.", "Profil berhasil diperbarui.");
    }

    public Dictionary<string, object> ChangePassword(Fields f)
    {
        User u = FindUser(f);
        if (u == null) return NoUser();
        string current = f.Str("current_password"), next = f.Str("new_password");
        if (string.IsNullOrEmpty(next))
            return Fail("A new password is required.", "Kata sandi baru wajib diisi.");
        if (current != u.Password)
            return Fail("Current password is incorrect.", "Kata sandi saat ini salah.");
        u.Password = next;
        return Reply(true, "Password changed.", "Kata sandi berhasil diubah.");
    }

    public Dictionary<string, object> GetReferral(Fields f)
    {
        User u = FindUser(f);
        if (u == null) return NoUser();
        var claims = users.Values.Where(x => x.ReferredBy == u.Id).OrderBy(x => x.Id)
            .Select(x => new { username = x.Username, created_at = x.CreatedAt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) })
            .ToList();
        var r = Reply(true, "Referral data loaded.", "Data referral berhasil dimuat.");
        r["data"] = new { total_claims = claims.Count, claims_list = claims };
        return r;
    }

    // --- Race rewards ---

    public Dictionary<string, object> UpdateRewards(Fields f)
    {
        User u = FindUser(f);
        if (u == null) return NoUser();
        int? coin = f.Int("coin_reward"), score = f.Int("high_score_candidate");
        if (coin == null || score == null || coin < 0 || score < 0)
            return Fail("Invalid reward values.", "Nilai hadiah tidak valid.");
        u.Coin += coin.Value;
        u.HighScore = Math.Max(u.HighScore, score.Value);
        var r = Reply(true, "Rewards saved.", "Hadiah berhasil disimpan.");
        r["new_coin"] = u.Coin;
        r["new_high_score"] = u.HighScore;
        return r;
    }

    // --- Shop and inventory ---

    private ShopItem Item(int id)
    {
        return seed.items.FirstOrDefault(i => i.id_item == id);
    }

    private List<object> InventoryOf(User u)
    {
        var list = new List<object>();
        foreach (OwnedItem owned in u.Inventory)
        {
            ShopItem item = Item(owned.ItemId);
            string skin = seed.skin_categories.FirstOrDefault(s => s.id_skin_category == item.skin_category_id)?.skin_name ?? "";
            list.Add(new
            {
                item_id = owned.ItemId, quantity = owned.Quantity, is_equipped = owned.Equipped ? 1 : 0,
                category_id = item.category_id, skin_category_id = item.skin_category_id,
                item_object_id = item.item_object_id, item_name = item.name, skin_name = skin,
                long_description = item.long_description,
            });
        }
        return list;
    }

    public Dictionary<string, object> GetShopItems(Fields f)
    {
        var r = Reply(true, "Shop items loaded.", "Item toko berhasil dimuat.");
        r["data"] = seed.items;
        return r;
    }

    public Dictionary<string, object> GetInventory(Fields f)
    {
        User u = FindUser(f);
        if (u == null) return NoUser();
        var r = Reply(true, "Inventory loaded.", "Inventaris berhasil dimuat.");
        r["inventory"] = InventoryOf(u);
        return r;
    }

    public Dictionary<string, object> EquipItem(Fields f)
    {
        User u = FindUser(f);
        if (u == null) return NoUser();
        int? itemId = f.Int("item_id"), status = f.Int("new_status");
        if (status != 0 && status != 1)
            return Fail("Invalid equip status.", "Status pemasangan tidak valid.");
        OwnedItem owned = u.Inventory.FirstOrDefault(o => o.ItemId == itemId);
        if (owned == null)
            return Fail("You do not own this item.", "Anda tidak memiliki item ini.");
        if (status == 1)
        {
            // The catalogue's skin category decides, not the one the client sends along.
            int skin = Item(owned.ItemId).skin_category_id;
            foreach (OwnedItem other in u.Inventory.Where(o => Item(o.ItemId).skin_category_id == skin))
                other.Equipped = false;
            owned.Equipped = true;
            return Reply(true, "Item equipped.", "Item berhasil dipasang.");
        }
        owned.Equipped = false;
        return Reply(true, "Item unequipped.", "Item berhasil dilepas.");
    }

    public Dictionary<string, object> PurchaseItem(Fields f)
    {
        User u = FindUser(f);
        if (u == null) return NoUser();
        int? itemId = f.Int("item_id"), price = f.Int("price");
        ShopItem item = itemId.HasValue ? Item(itemId.Value) : null;
        if (item == null)
            return Fail("Item not found.", "Item tidak ditemukan.");
        string currency = f.Str("currency");
        int canBuy, regular, special;
        switch (currency)
        {
            case "coin": canBuy = item.can_buy_coin; regular = item.price_coin; special = item.special_price_coin; break;
            case "diamond": canBuy = item.can_buy_diamond; regular = item.price_diamond; special = item.special_price_diamond; break;
            case "rupiah": canBuy = item.can_buy_rupiah; regular = item.price_rupiah; special = item.special_price_rupiah; break;
            default: return Fail("Unknown currency.", "Mata uang tidak dikenal.");
        }
        int cost = special > 0 ? special : regular;
        if (item.is_purchasable != 1 || canBuy != 1 || cost <= 0)
            return Fail($"This item cannot be bought with {currency}.", $"Item ini tidak dapat dibeli dengan {(currency == "coin" ? "koin" : currency)}.");
        if (price != cost)
            return Fail("The price does not match.", "Harga tidak sesuai.");
        OwnedItem owned = u.Inventory.FirstOrDefault(o => o.ItemId == item.id_item);
        if (owned != null && item.category_id != 7 && item.category_id != 8)
            return Fail("You already own this item.", "Anda sudah memiliki item ini.");

        if (currency == "rupiah")
        {
            if (!billing.IsPaid(u.Id, item.id_item, cost))
                return Fail("Payment has not been completed.", "Pembayaran belum diselesaikan.");
        }
        else if (currency == "coin")
        {
            if (u.Coin < cost) return Fail("Not enough coins.", "Koin tidak cukup.");
            u.Coin -= cost;
        }
        else
        {
            if (u.Diamond < cost) return Fail("Not enough diamonds.", "Diamond tidak cukup.");
            u.Diamond -= cost;
        }

        if (owned != null) owned.Quantity++;
        else u.Inventory.Add(new OwnedItem { ItemId = item.id_item, Quantity = 1 });
        return Reply(true, $"You bought {item.name}.", $"Berhasil membeli {item.name}.");
    }

    // --- Daily reward ---

    private int ExpectedDay(User u)
    {
        DateTime today = DateTime.Today;
        bool recent = u.LastClaimDate.HasValue && u.LastClaimDate.Value >= today.AddDays(-1);
        return recent ? u.LastClaimedDay % 7 + 1 : 1;
    }

    public Dictionary<string, object> GetClaimStatus(Fields f)
    {
        User u = FindUser(f);
        if (u == null) return NoUser();
        var r = Reply(true, "Claim status loaded.", "Status klaim berhasil dimuat.");
        r["data"] = new
        {
            last_claimed_day = u.LastClaimedDay,
            last_claim_date = u.LastClaimDate.HasValue ? Day(u.LastClaimDate.Value) : "",
            day_streak = u.DayStreak,
            expected_day = ExpectedDay(u),
        };
        return r;
    }

    public Dictionary<string, object> ClaimDailyReward(Fields f)
    {
        User u = FindUser(f);
        if (u == null) return NoUser();
        DateTime today = DateTime.Today;
        if (u.LastClaimDate == today)
            return Fail("You have already claimed today's reward.", "Anda sudah mengklaim hadiah hari ini.");
        int expected = ExpectedDay(u);
        int? day = f.Int("day_to_claim");
        if (day != expected)
            return Fail($"Day {day} cannot be claimed now; day {expected} is next.", $"Hari ke-{day} belum bisa diklaim; berikutnya hari ke-{expected}.");
        DailyReward reward = seed.daily_rewards.First(d => d.day == expected);
        u.Coin += reward.coin;
        u.Diamond += reward.diamond;
        u.DayStreak = u.LastClaimDate == today.AddDays(-1) ? u.DayStreak + 1 : 1;
        u.LastClaimedDay = expected;
        u.LastClaimDate = today;
        return Reply(true, $"Day {expected} reward claimed: {reward.coin} coins, {reward.diamond} diamonds.",
            $"Hadiah hari ke-{expected} diklaim: {reward.coin} koin, {reward.diamond} diamond.");
    }
}
