/// <summary>
/// One zombie of a stage's battle: its kind, when it comes (seconds of game time) and the route it walks.
/// </summary>
public class ZombieData
{
	public int iId;//종류 (ZombieInfo.id)
	public float fTime;//등장 시간
	public int iRoute;//길 (Route.iId)
	public string strBoss;//보스 (the stage's <Boss>: hp rate, speed rate, move time min,max, damage that knocks it down)
}
