namespace PlayerData
{
    // Equipment IDs as the player's strike HUD launches them (same numbers as Database.Equipments)
    public enum EquipmentDB : byte
    {
        Frag__Grenade = 2,
        Smoke__Gerenade = 3
    }
}
