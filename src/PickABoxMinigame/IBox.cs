using UnityEngine;

namespace PickABoxMinigame
{
    public interface IBox
    {
        void SetReward(System.Object reward);
        void OnGameStart();
        void OnPick();
        GameObject GetRewardGO();
        GameObject GetBoxGO();
        System.Object GetRewardValue();
    }

    public interface IReward
    {
        void GiveRewardToUser(IBox box);
    }
}
