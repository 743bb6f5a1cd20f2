/*
 * Describes a priced upgrade keyed by UpgradeId: its type, sort value, display texts, a
 * prerequisite paired with a hasPrerequisite flag, and car upgrade deltas.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UpgradeData;

public interface IUpgradeInfo : IIdResourceType<UpgradeId>
{
    UpgradeType type { get; }
    int sortValue { get; }
    int price { get; }

    string upgradeName { get; }
    string shortName { get; }
    string displayBenefit { get; }
    string displayDescription { get; }

    bool hasPrerequisite { get; }
    UpgradeId prerequisite { get; }

    ICarUpgradeDeltas upgradeDeltas { get; }
}
