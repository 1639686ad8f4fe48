/*
 * Part of the plain stand-in for the native solver dcu3d56.dll (see dcu3d56.h): spline curves,
 * spline surfaces and generated surfaces.
 */
#include <stdlib.h>
#include "dcu3d56.h"

void bs_node_erased(dcm_system *s, dcm_node *n)
{
    (void)s;
    free(n->bs);
    n->bs = NULL;
}
