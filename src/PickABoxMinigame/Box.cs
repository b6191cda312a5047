/*
 * A pick-a-box prize box holds a coin reward and hides it on game start. Half a second later it
 * starts its Animator. When picked, it asks its parent's IReward component to pay out.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PickABoxMinigame
{
    public class Box : MonoBehaviour, IBox
    {
        [SerializeField] private GameObject
            rewardGameObject;


        private double 
            coinsReward;

        public void SetReward(System.Object reward)
        {
            // The unboxing throws unless the object holds a double; a boxed int fails.
            this.coinsReward = (double) reward;
            this.rewardGameObject.GetComponentInChildren<Text>().text = Utilities.NiceCurrencyFormat(coinsReward, 2); 
        }

        public void OnGameStart()
        {
            this.rewardGameObject.transform.localScale = Vector3.zero;

           Invoke("BounceWithDelay",0.5f);
        } 

        private void BounceWithDelay()
        {
            this.GetComponent<Animator>().enabled = true;
            this.GetComponent<Animator>().SetTrigger("Start");
        }


        public void OnPick()
        {
            // The parent must carry an IReward component.
            this.transform.parent.GetComponent<IReward>().GiveRewardToUser(this);
            SoundManager.Instance.PlaySound(Sounds.BoxOpen);
        }

        public GameObject GetRewardGO()
        {
            return this.rewardGameObject.gameObject;
        }

        public GameObject GetBoxGO()
        {
            return this.gameObject;
        }
        public System.Object GetRewardValue()
        {
            return coinsReward;
        }
    }
}
