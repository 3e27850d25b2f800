/*
 * Stands in for the text compare's native route library (Devart.TextCompareNative.dll), which the
 * tree does not hold. It computes one row of the edit-distance table that the compare's sequence
 * diff (074 SequenceDiffBase, IntegerDiffEngine, HashedDiffEngine) walks back: a cell holds
 * 0x80000000 + cost in its high bits and the step that reached it in its low 2 bits (0 diagonal,
 * 2 insert, 3 delete), and the row's steps are packed 4 to a byte, 2 bits each, lowest bits first.
 * Built by Studio.csproj into libDevart.TextCompareNative.so beside Studio.exe.
 */
#include <stdint.h>

#define COST(v) ((v) & ~3u)

static void set_step(uint8_t *steps, int index, unsigned code)
{
    int shift = (index % 4) * 2;
    steps[index / 4] = (uint8_t)((steps[index / 4] & ~(3 << shift)) | (code << shift));
}

/* One cell: the cheapest of a diagonal step (at the given cost), a delete (down from the row above)
 * and an insert (along this row). On a tie the diagonal step is taken, then the delete. */
static void fill_cell(const uint32_t *front, uint32_t *back, uint8_t *steps, int j,
                      uint32_t diagonal_cost, uint32_t delete_cost, uint32_t insert_cost)
{
    uint32_t best = COST(front[j - 1]) + diagonal_cost;
    unsigned code = 0;
    uint32_t del = COST(front[j]) + delete_cost;
    uint32_t ins = COST(back[j - 1]) + insert_cost;
    if (del < best) { best = del; code = 3; }
    if (ins < best) { best = ins; code = 2; }
    back[j] = COST(best) | code;
    set_step(steps, j, code);
}

/* Whole items (line hashes, symbol hashes): equal items cost nothing on the diagonal, others as
 * much as a delete and an insert; an insert or delete costs 0x190, as the managed first row does. */
int GetSimpleRouteNative(int item, const int32_t *target, const uint32_t *front, uint32_t *back,
                         int length, uint8_t *steps)
{
    set_step(steps, 0, 3);
    for (int j = 1; j <= length; j++)
        fill_cell(front, back, steps, j, target[j - 1] == item ? 0 : 2 * 0x190, 0x190, 0x190);
    return 0;
}

/* The hashed line of 074 HashedDiffEngine.HashedLexem (packed, 8 sorted lexem hashes at most). */
#pragma pack(push, 1)
typedef struct
{
    int32_t LexemHash;
    int32_t SignificantHash;
    int32_t SignificantWeight;
    int32_t InsignificantWeight;
    int32_t SortedHashCount;
    int32_t SortedHashes[8];
} HashedLexem;
#pragma pack(pop)

static uint32_t insert_cost(const HashedLexem *lexem)
{
    return (uint32_t)(lexem->SignificantWeight + lexem->InsignificantWeight + 8);
}

/* How many lexem hashes two lines share (both lists sorted). */
static int common_hashes(const HashedLexem *a, const HashedLexem *b)
{
    int na = a->SortedHashCount > 8 ? 8 : a->SortedHashCount, nb = b->SortedHashCount > 8 ? 8 : b->SortedHashCount;
    int i = 0, j = 0, common = 0;
    while (i < na && j < nb)
    {
        if (a->SortedHashes[i] == b->SortedHashes[j]) { common++; i++; j++; }
        else if (a->SortedHashes[i] < b->SortedHashes[j]) i++;
        else j++;
    }
    return common;
}

/* Similar lines: an equal line costs nothing; one that differs in insignificant lexems only (same
 * significant hash) costs its insignificant weights; another costs a delete and an insert, less
 * the weight of the lexems the two lines share, so that similar lines pair up as changed lines.
 * In the quick mode (useSymbols) only the significant hash is looked at. */
int GetSimilarRouteNative(const HashedLexem *item, const HashedLexem *target, const uint32_t *front,
                          uint32_t *back, int length, int useSymbols, uint8_t *steps)
{
    uint32_t del = insert_cost(item);
    set_step(steps, 0, 3);
    for (int j = 1; j <= length; j++)
    {
        const HashedLexem *other = &target[j - 1];
        uint32_t ins = insert_cost(other), diagonal;
        if (item->LexemHash == other->LexemHash)
            diagonal = 0;
        else if (item->SignificantHash == other->SignificantHash)
            diagonal = (uint32_t)(item->InsignificantWeight + other->InsignificantWeight) & ~3u;
        else
        {
            uint32_t shared = useSymbols ? 0 : (uint32_t)common_hashes(item, other) * 32;
            diagonal = del + ins > shared ? (del + ins - shared) & ~3u : 0;
        }
        fill_cell(front, back, steps, j, diagonal, del, ins);
    }
    return 0;
}
