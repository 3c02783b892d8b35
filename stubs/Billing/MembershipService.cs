// Stand-in for the store's billing and membership service (an outside server that cannot be had here).
// It answers that the user holds no membership: not paid. Nothing sets it otherwise.
using dalnefen.Toolkit14;

namespace WhisperUI;

public partial class MembershipService : IMembershipService
{
    public Task<List<Membership>> GetMembershipsAsync(string userId) => Task.FromResult(new List<Membership>());
}
