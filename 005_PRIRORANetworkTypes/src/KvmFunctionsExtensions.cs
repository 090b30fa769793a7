/*
 * Reports which screen a KvmFunctions value places on each side, by set membership. One set lists
 * the functions with Internal1 on the left, the other the functions with Internal2 on the right.
 * Two functions are in both sets, and any value in neither set returns false from both methods.
 */
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes {
    public static class KvmFunctionsExtensions {
	    /// <summary>
	    /// The static readonly sets are built once and give constant-time lookups.
	    /// </summary>
	    private static readonly HashSet<KvmFunctions> s_leftIsInternal1Set = new HashSet<KvmFunctions> {
		    KvmFunctions.Internal1LeftInternal2Right,
		    KvmFunctions.Internal1LeftAuxScreenRight,
		    KvmFunctions.Internal1LeftUserPc1WithTouchRight,
		    KvmFunctions.Internal1LeftUserPc2WithTouchRight,
		    KvmFunctions.Internal1LeftInternal2RightExtPc1,
	    };
	    
	    public static bool LeftScreenIsInternal1(this KvmFunctions kvmFunction) {
		    return s_leftIsInternal1Set.Contains(kvmFunction);
	    }
	    
	    private static readonly HashSet<KvmFunctions> s_rightIsInternal2Set = new HashSet<KvmFunctions> {
		    KvmFunctions.Internal1LeftInternal2Right,
		    KvmFunctions.UserPc2WithTouchLeftInternal2Right,
		    KvmFunctions.AuxScreenLeftInternal2Right,
		    KvmFunctions.UserPc1WithTouchLeftInternal2Right,
		    KvmFunctions.Internal1LeftInternal2RightExtPc1
	    };
	    
	    public static bool RightScreenIsInteral2(this KvmFunctions kvmfunction) {
		    return s_rightIsInternal2Set.Contains(kvmfunction);
	    }
    }
}
