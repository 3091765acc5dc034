/*
 * Routes the ball's 2D collisions to the shared GameManager instance according to the other
 * object's tag, and lets Escape open the shop with the same argument as the "Equipment Shop" tag.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class Ball : MonoBehaviour {
    private void OnCollisionEnter2D(Collision2D collision){
        switch(collision.gameObject.tag){
            case "Dead":
                GameManager.instance.GameEnd();
                break;
            case "Point":
                // A timeScale of 0 stops time-scaled physics and animation until something
                // restores it; the treasure, bomb and flipper cases leave time running.
                Time.timeScale = 0;
                GameManager.instance.BattleStart(collision.gameObject);
                break;
            case "Equipment Shop":
                Time.timeScale = 0;
                GameManager.instance.ItemShop(true);
                break;
            case "Item Shop":
                Time.timeScale = 0;
                GameManager.instance.ItemShop(false);
                break;
            case "Treasure":
                GameManager.instance.hitTreasure();
                break;
            case "Bomb":
                StartCoroutine(GameManager.instance.bombExplosion());
                break;
            case "Flipper":
                GameManager.instance.multiMultiplier = 1f;
                break;
        }
        
    }

    void Update(){
        // Unlike the shop collisions, this path does not set timeScale to 0 first.
        if(Input.GetKeyDown(KeyCode.Escape))
            GameManager.instance.ItemShop(true);
    }
}
