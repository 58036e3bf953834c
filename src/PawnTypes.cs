/// <summary>
/// The values matter: 0 to 3 are blocks, 4 and 5 specials, 6 and 7 gods, and the pawn prefab holds
/// one child per value in this order.
/// </summary>
public enum PawnTypes
{
    Block_01,
    Block_02,
    Block_03,
    Block_04,
    Block_red,
    Block_black,
    God_red,
    God_black,
    None
}
