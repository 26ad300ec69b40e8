/*
 * Builds sorted views of the reserve tank list for card-management screens. sort_card_list wraps
 * each tank with its original index and picks a method by number. -1 keeps the order. 0 groups by
 * rarity, then tank type. 1 orders by level, then by type and rarity within each level. 2 groups
 * by type, then rarity. Groups are sorted by level, highest first. Grouping uses 5×5 bucket
 * arrays, so rarity must be 1–5 and the tank type's integer value 0–4.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardManageWindow : MonoBehaviour
{
    /// <summary>
    /// Starts at -1, the value sort_card_list treats as keeping the original order.
    /// </summary>
    protected int sortOption = -1;

	/// <summary>
	/// i_cardRef is the entry's index in the list given to sort_card_list, so a sorted entry still
	/// points back to its tank's slot.
	/// </summary>
	public struct CardStorageEntry
	{
		public int i_cardRef;
		public UserData.TankSaveData tankData;
	}

	public List<CardStorageEntry> sort_card_list(List<UserData.TankSaveData> tankList, int sortMethod)
	{
		List<CardStorageEntry> cardEntry = new List<CardStorageEntry>();

		for(int i = 0; i < tankList.Count; i++)
		{
			cardEntry.Add(new CardStorageEntry{i_cardRef = i, tankData = tankList[i]});
		}

		if(sortMethod == -1)
			return cardEntry;

		if(sortMethod == 0)
			return sorting_option0(cardEntry);

		if(sortMethod == 1)
			return sorting_option1(cardEntry);

		if (sortMethod == 2)
			return sorting_option2(cardEntry);
		
		// Any sortMethod other than -1 to 2 returns null.
		return null;
	}

	/// <summary>
	/// Sorts higher levels first. Equal levels return 0, and List.Sort is not stable, so cards with
	/// equal levels may change order.
	/// </summary>
	public int CompareUnitLevel(CardStorageEntry cardA, CardStorageEntry cardB)
	{
		if (cardA.tankData.level > cardB.tankData.level)
		{
			return -1;
		}
		else if (cardA.tankData.level < cardB.tankData.level)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Buckets by [rarity - 1][tank type] and reads rarity in the outer loop, giving rarity 1 to 5,
	/// then type 0 to 4, with each bucket sorted by level.
	/// </summary>
	public List<CardStorageEntry> sorting_option0(List<CardStorageEntry> cardEntry)
	{
		List<CardStorageEntry>[][] sortArray = new List<CardStorageEntry>[5][];

		for(int i = 0; i < sortArray.Length; i++)
		{
			sortArray[i] = new List<CardStorageEntry>[5];

			for(int x = 0; x < 5; x++)
			{
				sortArray[i][x] = new List<CardStorageEntry>();
			}
		}

		for(int i = 0; i < cardEntry.Count; i++)
		{
			CardStorageEntry tempCardEntry = cardEntry[i];
            UnitData tempUnitData = UnitDictionary.unitDictionaryRef.get_unit_data(tempCardEntry.tankData.tankID);
			sortArray[tempUnitData.myData.rarity - 1][(int)tempUnitData.myData.tankType].Add(cardEntry[i]);
		}

        List<CardStorageEntry> tempList = new List<CardStorageEntry>();
		for (int x = 0; x < 5; x++)
		{
			for(int y = 0; y < 5; y++)
			{
                sortArray[x][y].Sort(CompareUnitLevel);
                tempList.AddRange(sortArray[x][y]);
			}
		}

        return tempList;
	}

	/// <summary>
	/// Sorts all entries by level, highest first, then walks them in passes. Each pass collects the
	/// run at curLevelLimit, buckets it by [type][rarity - 1], and appends the buckets in order.
	/// Example: levels 3, 3, 1. Pass 0 matches nothing at level 0 and sets the limit to 3. Pass 1
	/// adds both level-3 cards and sets it to 1. Pass 2 adds the level-1 card, and the counts
	/// match.
	/// </summary>
	public List<CardStorageEntry> sorting_option1(List<CardStorageEntry> cardEntry)
	{
		cardEntry.Sort(CompareUnitLevel);

		List<CardStorageEntry> cardEntryResult = new List<CardStorageEntry>();

        List<CardStorageEntry>[][] sortArray = new List<CardStorageEntry>[5][];


        for (int i = 0; i < 5; i++)
		{
            sortArray[i] = new List<CardStorageEntry>[5];
            for (int x = 0; x < 5; x++)
            {
                sortArray[i][x] = new List<CardStorageEntry>();
            }
		}
		

		int curLevelLimit = 0;
		int curCardCtr = 0;
		// The pass cap of 50 means cards in later level runs are not added when there are more
		// distinct levels than passes.
		for (int i = 0; cardEntry.Count != cardEntryResult.Count && i < 50; i++)
		{
			while (cardEntry.Count > curCardCtr && cardEntry[curCardCtr].tankData.level == curLevelLimit)
			{
				UnitData tempUnitData = UnitDictionary.unitDictionaryRef.get_unit_data(cardEntry[curCardCtr].tankData.tankID);

                if(sortArray[(int)tempUnitData.myData.tankType][tempUnitData.myData.rarity - 1] == null)
                    sortArray[(int)tempUnitData.myData.tankType][tempUnitData.myData.rarity - 1] = new List<CardStorageEntry>();

                sortArray[(int)tempUnitData.myData.tankType][tempUnitData.myData.rarity - 1].Add(cardEntry[curCardCtr]);

				curCardCtr++;
			}

			foreach (List<CardStorageEntry>[] curTypeTank in sortArray)
			{
				foreach (List<CardStorageEntry> i_tankRarityArr in curTypeTank)
				{
					cardEntryResult.AddRange(i_tankRarityArr);
				}
			}

			// Fresh buckets each pass keep one level's cards from being appended again in the next
			// pass.
			sortArray = new List<CardStorageEntry>[5][];

			for (int x = 0; x < 5; x++)
			{
				sortArray[x] = new List<CardStorageEntry>[5];
				for (int y = 0; y < 5; y++)
				{
					sortArray[x][y] = new List<CardStorageEntry>();
				}
			}

			if (cardEntry.Count > curCardCtr)
			{
				curLevelLimit = cardEntry[curCardCtr].tankData.level;
			}
		}

		return cardEntryResult;
	}

    /// <summary>
    /// Like option 0, but buckets by [type][rarity - 1], so output runs type 0 to 4, then rarity 1
    /// to 5, with each bucket sorted by level.
    /// </summary>
    public List<CardStorageEntry> sorting_option2(List<CardStorageEntry> cardEntry)
    {

        List<CardStorageEntry>[][] sortArray = new List<CardStorageEntry>[5][];

        for (int i = 0; i < sortArray.Length; i++)
        {
            sortArray[i] = new List<CardStorageEntry>[5];

            for (int x = 0; x < 5; x++)
            {
                sortArray[i][x] = new List<CardStorageEntry>();
            }
        }


        for (int i = 0; i < cardEntry.Count; i++)
        {
            CardStorageEntry tempCardEntry = cardEntry[i];
            UnitData tempUnitData = UnitDictionary.unitDictionaryRef.get_unit_data(tempCardEntry.tankData.tankID);

            if (sortArray[(int)tempUnitData.myData.tankType][tempUnitData.myData.rarity - 1] == null)
                sortArray[(int)tempUnitData.myData.tankType][tempUnitData.myData.rarity - 1] = new List<CardStorageEntry>();

            sortArray[(int)tempUnitData.myData.tankType][tempUnitData.myData.rarity - 1].Add(cardEntry[i]);

        }

        List<CardStorageEntry> tempList = new List<CardStorageEntry>();
        for (int x = 0; x < 5; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                sortArray[x][y].Sort(CompareUnitLevel);
                tempList.AddRange(sortArray[x][y]);
            }
        }

        return tempList;
    }
}
