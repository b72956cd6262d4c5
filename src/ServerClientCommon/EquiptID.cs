/*
 * Kevlar is ID 1: Database.Equipments[1] and a player's Equipments[0].
 */
namespace ServerClientCommon
{
    public enum EquiptID : byte
    {
        Kevlar = 1
    }
}
