using UnityEngine;

/// <summary>
/// Carries one Goods from a marketplace to a house, hands over what the house has room for and
/// brings the rest back to the marketplace, which then counts it as idle again.
/// </summary>
public class UnitMarketplaceTransporter : Unit {

	private static Transform pfUnitMarketplaceTransporter;

	public Building_House house;

	private Transform transform;
	private SpriteRenderer spriteRenderer;
	private Building_Marketplace marketplace;
	private PathNode startNode;
	private Goods goods;

	/// <summary>
	/// startNode is the first node of the marketplace-to-house path and endNode its end.
	/// </summary>
	public UnitMarketplaceTransporter(Building_Marketplace marketplace, Building_House house, PathNode startNode, PathNode endNode, Goods goods) {
		this.marketplace = marketplace;
		this.house = house;
		this.startNode = startNode;
		this.goods = goods;

		transform = Object.Instantiate(pfUnitMarketplaceTransporter);
		spriteRenderer = transform.GetComponent<SpriteRenderer>();
		transform.position = startNode.vector;
		InitPathfinder(transform, startNode);
		unitPathfinder.OnMoveFunc = OnMoveFunc;
		SetSpeed(40f);
		RefreshGoodsVisual();
		unitPathfinder.QueueSend(endNode, PathCallback, UnitMovementCallbackType.MarketplaceTransporter_To);
	}

	public static void Init_Static() {
		pfUnitMarketplaceTransporter = Resource_Loader.Load("pfUnitMarketplaceTransporter", null);
	}

	/// <summary>
	/// Null once everything was handed over.
	/// </summary>
	public Goods GetGoods() {
		return goods;
	}

	private void OnMoveFunc(Vector3 moveAmount) {
		// Horizontal movement wins over vertical; moves under 0.1 keep the sprite.
		if (moveAmount.x > .1f) {
			spriteRenderer.sprite = SpriteHolder.i.marketplaceTransporterR;
		} else if (moveAmount.x < -.1f) {
			spriteRenderer.sprite = SpriteHolder.i.marketplaceTransporterL;
		} else if (moveAmount.y > .1f) {
			spriteRenderer.sprite = SpriteHolder.i.marketplaceTransporterU;
		} else if (moveAmount.y < -.1f) {
			spriteRenderer.sprite = SpriteHolder.i.marketplaceTransporterD;
		}
	}

	private void RefreshGoodsVisual() {
		Transform goodsSprite = transform.Find("Sprite");
		goodsSprite.GetComponent<SpriteRenderer>().enabled = goods != null;
		if (goods != null) {
			goodsSprite.GetComponent<SpriteRenderer>().sprite = goods.GetSprite();
			goodsSprite.localScale = goods.type.spriteScaleNormalized * 13;
		}
	}

	private void PathCallback(UnitMovementCallbackType callbackType, object obj) {
		switch (callbackType) {
			case UnitMovementCallbackType.MarketplaceTransporter_To: ArrivedHouse(); break;
			case UnitMovementCallbackType.MarketplaceTransporter_From: ArrivedMarketplace(); break;
		}
	}

	private void ArrivedHouse() {
		// A demolished house takes nothing.
		while (!house.isDemolished && goods.amt > 0 && house.TryAddGoods(goods.type)) {
			goods.amt--;
		}
		if (goods.amt <= 0) {
			goods = null;
		}
		RefreshGoodsVisual();
		unitPathfinder.QueueSend(startNode, PathCallback, UnitMovementCallbackType.MarketplaceTransporter_From);
	}

	private void ArrivedMarketplace() {
		if (goods != null) {
			marketplace.AddGoods(goods);
		}
		marketplace.TransporterReturned(this);
		Object.Destroy(transform.gameObject);
		DestroySelf();
	}
}
