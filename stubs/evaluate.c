/*
 * Part of the plain stand-in for the native solver dcu3d56.dll (see dcu3d56.h): evaluation,
 * statuses and enquiries, moves, biases and settings.
 */
#include <stdlib.h>
#include "dcu3d56.h"

void ev_node_erased(dcm_system *s, dcm_node *n)
{
    (void)s;
    free(n->ev);
    n->ev = NULL;
}
