/// <summary>
/// Grants a hero reward by spawning that hero, with an expiry time when the hero data sets a
/// limited duration. The reward counts as granted while HeroManager still holds a hero with this
/// id.
/// </summary>
public class HeroReward : BaseReward, IRemovableReward, IGrantableReward
{
	ProtoHero _heroData;
    
	public HeroReward()
	{ }

	public HeroReward (string itemId, int quantity) : base(itemId, quantity) {}

	private ProtoHero heroData
	{
		get 
		{ 
			if (_heroData == null)
			{ _heroData = PelneVexDatabase.GetDataByTypeAndId<ProtoHero> (ItemId); }
			return _heroData; 
		}
	}

	public bool Grant(bool allowMaxOverflow = false)
	{
		long heroExpireTime = -1;
		
		if(heroData.limitedTimeDuration != null)
		{
            heroExpireTime = heroData.limitedTimeDuration.EvaluateOrDefault(-1);
		}

        // -1 means no expiry and is passed as it is. Otherwise the duration is added to the
        // current Unix time, so a duration of 3600 gives now plus 3600.
        HeroManager.Instance.SpawnAndIntroduceLocalHero(ItemId, heroExpireTime == -1 ? heroExpireTime : SVTime.CurrentUnix() + heroExpireTime);
		
		return true;
	}

	public bool IsGranted()
	{
		HeroBehavior hero = HeroManager.Instance.GetHero(ItemId);

		return hero != null;
	}

	public bool Remove()
	{
		if(IsGranted())
		{
			HeroManager.Instance.DestroyHero(ItemId);

            return true;
        }

		return false;
	}
}
