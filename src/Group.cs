/*
 * Lays out a group's episode tiles in pooled Episode objects and sizes the group to fit them. On
 * first use it creates the tiles: three in a row, two padded with an empty third slot, or four as
 * one centered tile above a row of three. Later calls only refill the existing tiles. Any episode
 * that opens marks the group record open and saves it.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio.Diagnostics;

public class Group : BMRecycler {
	const float EP_GAP_W = 4.3f;
	[SerializeField]
	tk2dTextMesh groupName;
	[SerializeField]
	tk2dSprite groupImage;

	Data.GroupData groupData;

	List<Episode> episodeList = new List<Episode>();

	float height = 11.54f;

	public float GetHeight() {
		return height;
	}

	public void SetData(Data.GroupData data) {
		Debugger.Assert(data != null, "Group.SetData : data is null");

		Vector3 epPosition = new Vector3( 0f, -1.4f, 0f);
		groupData = data;
		groupName.text = groupData.display;
		groupName.Commit();

		// Group number 0 is opened and saved unconditionally.
		if ( groupData.num == 0 ) {
			groupData.record.isOpen = true;
			groupData.SaveContext();
		}

		groupImage.spriteName = GetGroupImageName();

		// Group 0 has a smaller image, and its tiles move up by 1.4, so y starts at 0 and height
		// drops from 11.54 to 10.14.
		if ( groupData.num == 0 ) {
			groupImage.scale = new Vector3(0.9f, 0.9f, 1f);
			groupImage.transform.localPosition = new Vector3( -2.99f, 6.50f, 0f );
			epPosition.y += 1.4f;
			height = 10.14f;
		} else {
			groupImage.scale = new Vector3(1, 1, 1f);
		}

		int packageCount = groupData.episodeIndex.Length;

		if ( episodeList.Count == 0 ) { // 최초 실행
			epPosition.x = SetFirstEpPosXAtRow(packageCount);

            float h;
            bool sentinel = false;

            // Two episodes are laid out as three so they stay centered, and the last slot is shown
            // empty.
            if (packageCount == 2) {
                sentinel = true;
                packageCount = 3;
            }

			for ( int i = 0; i < packageCount; i++) {
				GameObject g = BMPool.GetItem("Episode", transform);
				Episode episode = g.GetComponent<Episode>();

                if (sentinel && i == packageCount - 1) {
                    episode.SetEmpty();
                } else {
					episode.SetData(DataContainer<Data.Root>.Data.episodePackage[groupData.episodeIndex[i]],
						i, () => {
							groupData.record.isOpen = true;
							groupData.SaveContext();
						}
					);
				}

				g.transform.localPosition = epPosition;
				epPosition.x += EP_GAP_W;

				// With four tiles, the first sits alone at x 0. Then x resets to -4.3 and y drops
				// by 5.74. This gives a row at -4.3, 0 and 4.3 with y -7.14, and height 11.54 +
				// 5.74 = 17.28 for any group other than 0.
				if ( packageCount == 4 && i == 0) {
					h = episode.GetHeight();
					epPosition.x = SetFirstEpPosXAtRow( packageCount - (i + 1) );
					epPosition.y -= h;
					height += h;
				}
				episodeList.Add( episode );
			}
		} else {
			for ( int i = 0; i < packageCount; i++) {
				episodeList[i].SetData(DataContainer<Data.Root>.Data.episodePackage[groupData.episodeIndex[i]],
					i, () => {
						groupData.record.isOpen = true;
						groupData.SaveContext();
					}
				);
			}
		}
	}

	private float SetFirstEpPosXAtRow(int epCnt) {
		if (epCnt == 4)
			return 0.0f;
        return -4.3f;
	}

	string GetGroupImageName() {
		int idx = groupData.num;
		// Groups 3 and up use their last episode's image. Groups 1 and 2 use a numbered title
		// image, so 1 gives "img_title_package2". Group 0 uses its first episode's image.
		if ( idx >= 3 ) {
			int lastPackageIndex = groupData.episodeIndex[groupData.episodeIndex.Length-1];

			Vector3 pos = new Vector3( -2.99f, 6.71f, 0f );
            if (groupImage.transform.localPosition != pos)
                groupImage.transform.localPosition = pos;
			return "img_ep_" + DataContainer<Data.Root>.Data.episodePackage[lastPackageIndex].name;
		}
		else if ( idx >= 1) {
			Vector3 pos = new Vector3( -2.99f, 7.56f, 0f );
            if (groupImage.transform.localPosition != pos)
                groupImage.transform.localPosition = pos;
			return "img_title_package" + (idx+1);
		} else {
			Vector3 pos = new Vector3( -2.99f, 6.71f, 0f );
            if (groupImage.transform.localPosition != pos)
                groupImage.transform.localPosition = pos;
			return "img_ep_" + DataContainer<Data.Root>.Data.episodePackage[groupData.episodeIndex[0]].name;
		}
	}
}
